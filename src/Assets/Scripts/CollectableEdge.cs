/*
 * When the player's collider enters this edge's trigger, the edge adds one to the level
 * controller's edge count, plays a sound and disables colCol. It then tweens back into its parent
 * at half scale over one second. When the count reaches exactly 4, LevelComplite runs as the
 * rotation tween starts.
 */
using DG.Tweening;
using UnityEngine;

public class CollectableEdge : MonoBehaviour
{
    public Transform parent;
    public Collider2D colCol;
    private LevelController levelController;
    public SpriteRenderer sprite;

	private void Awake()
	{
        levelController = GetComponentInParent<LevelController>();
	}
	private void OnTriggerEnter2D(Collider2D other)
    {
        if(other == levelController.player.playerCollider)
        {
            levelController.edgeCount++;
            ObjectCollect();
        }
    }

    public void ObjectCollect()
    {
        GetComponent<AudioSource>().Play();
        colCol.enabled = false;
        ReturnToParrent();
    }
    public void ReturnToParrent()
    {
        transform.SetParent(parent);
        sprite.sortingLayerName = "Player";
        // Taking the parent's layer and the Player sorting layer makes the edge draw and collide
        // with its parent.
        gameObject.layer = parent.gameObject.layer;

        transform.DOLocalMove(Vector3.zero, 1f);
        transform.localScale = new Vector3(0.5f,0.5f,1f);
        if(levelController.edgeCount != 4)
        {
            transform.DOLocalRotate(Vector3.zero, 1f);
        }
        else
        {
            transform.DOLocalRotate(Vector3.zero, 1f).OnStart(levelController.LevelComplite);
        }
    }
}
