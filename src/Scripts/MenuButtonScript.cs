/*
 * Unlocks one level button once the player has progressed far enough. The button object's name is
 * its level number within an act, and its parent's name after the first six characters is the act
 * number. The button re-checks at Start and on every frame while MenuScipts.updateButtons is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class MenuButtonScript : MonoBehaviour {

	public MenuScipts menuScript;
	// Use this for initialization
	void Start () 
	{
		UpdateButton();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (menuScript.updateButtons) 
		{
			UpdateButton();
		}

	}


	public void UpdateButton()
	{
		int levelNumber = int.Parse(this.name);
		int actNumber = int.Parse(transform.parent.name.Remove(0,6));
		if (actNumber == 1) 
		{
			if(levelNumber <= menuScript.levelsComplite+1)
			{
				// This only unlocks; no branch here locks a button again.
				this.GetComponent<Button>().interactable = true;
				this.GetComponent<Image>().color = new Color (this.GetComponent<Image>().color.r, this.GetComponent<Image>().color.g, this.GetComponent<Image>().color.b,1);
				this.GetComponentInChildren<Text>().color = new Color (255f,255f,255,1);
			}
		}
		else 
		{
			int levelsCount = 0;
			// Earlier acts' level counts are summed to get a global index. For example, act 3,
			// level 2 with levelsPerActs {10, 8, …} gives 18 + 2 = 20, which unlocks once
			// levelsComplite is at least 19.
			for(int i = 0; i < actNumber-1;i++)
			{
				levelsCount += menuScript.levelsPerActs[i];
			}
			if(levelsCount+levelNumber <= menuScript.levelsComplite+1)
			{
				this.GetComponent<Button>().interactable = true;
				this.GetComponent<Image>().color = new Color (this.GetComponent<Image>().color.r, this.GetComponent<Image>().color.g, this.GetComponent<Image>().color.b,1);
				this.GetComponentInChildren<Text>().color = new Color (255f,255f,255,1);
			}
		}
	}
}
