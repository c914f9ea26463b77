/*
 * Clears one player switch flag while this trigger overlaps an object named PlatformTrigger or
 * GlassBox, and sets it again on exit. A checker named BehindCheck controls canSwitchUp, and any
 * other checker controls canSitchDown.
 */
using UnityEngine;

public class LayerCheck : MonoBehaviour
{
	public Character player;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if(other.name == "PlatformTrigger" || other.name == "GlassBox")
		{
			if(name == "BehindCheck")
			{
				player.canSwitchUp = false;
			}
			else
			{
				player.canSitchDown = false;
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other)
    {
		if (other.name == "PlatformTrigger" || other.name == "GlassBox")
		{
			if (name == "BehindCheck")
			{
				player.canSwitchUp = true;
			}
			else
			{
				player.canSitchDown = true;
			}
		}
	}
}
