/*
 * Turns off the player's switching while the player's collider is inside this trigger and turns it
 * back on when it leaves.
 */
using UnityEngine;

public class GlassWithHolesScript : MonoBehaviour
{
	public Character player;
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other == player.playerCollider)
		{
			player.canSwitch = false;
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other == player.playerCollider)
		{
			player.canSwitch = true;
		}
	}
}
