/*
 * Plays a named DragonBones animation once and destroys itself only when "box_dead" completes.
 */
using UnityEngine;
using DragonBones;

public class Efx : MonoBehaviour
{
	public UnityArmatureComponent sp_efx;

	public void initEfx(string str)
	{
		sp_efx.animation.Play (str, 1);
		sp_efx.AddDBEventListener("complete", EventHandler);
	}
	public void EventHandler( string type,EventObject eventObject )
	{
		if(eventObject.animationState.name == "box_dead")
		{
			Destroy (this.gameObject);
		}
	}
}
