/*
 * Moves a collectable forward and back along local z, spins its edge container, and completes the
 * level when the player's collider enters its trigger. CreateCollectable stops the spin and eases
 * the container and z position back to their starting values before firing an animator trigger.
 * DestroyCollectable only fires a trigger.
 */
using DG.Tweening;
using UnityEngine;

public class CollectablesScript : MonoBehaviour
{
    public Transform[] glasses;
    public Transform galssContainer;

    public int selecetedLayer;

    public Collider2D collectableCollider;

    public Transform edgeContainer;

    private float startPosition;

    public int rotationSpeed = 60;

    private void Start()
    {
        startPosition = transform.localPosition.z;
        // The collectable first reaches z 0 in 2.5 seconds, then loops forever between z 2 and z
        // 0, taking four seconds each way.
        transform.DOLocalMoveZ(0,2.5f).OnComplete(() =>
        {
            Sequence s = DOTween.Sequence();
            s.Append(transform.DOLocalMoveZ(2, 4));
            s.Append(transform.DOLocalMoveZ(0, 4));
            s.SetLoops(-1);
        });
    }

	private void FixedUpdate()
	{
        edgeContainer.Rotate(Vector3.back * Time.deltaTime * rotationSpeed);
	}

	private void OnTriggerEnter2D(Collider2D other)
    {
        if(other == GetComponentInParent<LevelController>().player.playerCollider)
        {
            GetComponentInParent<LevelController>().LevelComplite();
        }
    }

    public void DestroyCollectable()
    {
        GetComponent<Animator>().SetTrigger("DestroyCollectable");
    }

    public void CreateCollectable()
    {
        transform.DOKill(true);

        // Setting the speed to zero stops FixedUpdate from fighting the tween that returns the
        // container to zero rotation.
        rotationSpeed = 0;
        edgeContainer.DORotate(Vector3.zero, 1, RotateMode.FastBeyond360);
        transform.DOLocalMoveZ(startPosition, 1f);

        GetComponent<Animator>().SetTrigger("CreateCollectable");
    }
}
