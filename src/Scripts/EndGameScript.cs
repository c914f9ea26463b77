/*
 * Runs the end-of-game screen. The collectables object bobs along local Z in an endless loop while
 * its first child spins every physics step. The labels slide in one after another, and then both
 * buttons. onConfirm and onCancel slide the GUI back out, stop all tweens, pull the collectables
 * to Z -50, and after a one-second rotation load scene 1 or scene 0.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class EndGameScript : MonoBehaviour {

	public RectTransform collectables;
	public RectTransform confirmButton;
	public RectTransform cancelButton;
	public RectTransform againLabel;
	public RectTransform winLabel;
	public RectTransform rowLabel;

	public int rotationSpeed = 30;
	// Use this for initialization
	void Start () 
	{
		Sequence s = DOTween.Sequence ();
		s.Append(collectables.DOLocalMoveZ(50,4));
		s.Append(collectables.DOLocalMoveZ(-50,4));
		s.SetLoops(-1);

		// The steps are nested through OnComplete callbacks. The row label gets
		// GameParams.currentRow appended and slides in only after the win label arrives, and the
		// buttons move only once the again label has finished.
		winLabel.DOAnchorPos (new Vector2 (0, 130), 1f).OnComplete (() => {
            rowLabel.GetComponent<Text>().text += " " + GameParams.currentRow;
            rowLabel.DOAnchorPos(new Vector2(0, 25), 0.5f);
            againLabel.DOAnchorPos(new Vector2(0, -130),0.5f).OnComplete(() =>
            {
                confirmButton.DOAnchorPos(new Vector2(200, -130), 0.5f);
                cancelButton.DOAnchorPos(new Vector2(-200, -130), 0.5f);
                
            });
        });
	}

	void HideGUI()
	{
		winLabel.DOAnchorPos (new Vector2 (0, 345), 1f);
		againLabel.DOAnchorPos(new Vector2(0, -300),0.5f);
        rowLabel.DOAnchorPos(new Vector2(0, -25), 0.5f);

        confirmButton.DOAnchorPos (new Vector2 (500, -130),0.5f);
		cancelButton.DOAnchorPos (new Vector2 (-500, -130),0.5f);
	}

	void FixedUpdate () 
	{
		// The turn is scaled by delta time, so rotationSpeed is degrees per second around -Z, and
		// setting it to 0 stops the spin.
		collectables.GetChild (0).Rotate (Vector3.back * Time.deltaTime * rotationSpeed);
	}

	public void onConfirm()
	{
		HideGUI ();
		// Completing and killing every tween stops the endless Z loop from Start, so only the
		// moves created below keep running.
		DOTween.KillAll (true);
		collectables.DOLocalMove (new Vector3 (0, 0, -50), 1);
		collectables.GetChild (0).DORotate (Vector3.zero, 1, RotateMode.WorldAxisAdd).OnComplete(() => 
																								{
																									Application.LoadLevel(1);
																								});
		// Zeroing the speed stops the FixedUpdate spin so it does not add to the DORotate tween.
		rotationSpeed = 0;
	}
	public void onCancel()
	{
		HideGUI ();
        HideGUI();
        DOTween.KillAll(true);
		collectables.DOLocalMove (new Vector3 (0, 0, -50), 1);
		collectables.GetChild (0).DORotate (Vector3.zero, 1, RotateMode.WorldAxisAdd).OnComplete(() => 
			{
				Application.LoadLevel(0);
			});
		rotationSpeed = 0;
	}

}
