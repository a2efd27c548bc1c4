/*
 * Plays "efx_egg1" once and keeps Game.can_efx_egg true until it completes, enabling lethal
 * efx_egg hits in Box, then clears the flag and destroys itself.
 */
using UnityEngine;
using DragonBones;

public class EfxEgg : MonoBehaviour
{
	public UnityArmatureComponent sp_efx;
	// Use this for initialization
	void Awake ()
	{
		sp_efx.animation.Play ("efx_egg1", 1);
		sp_efx.AddDBEventListener("complete", EventHandler);
		Game.share ().can_efx_egg = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void EventHandler( string type,EventObject eventObject )
	{
		if(eventObject.animationState.name == "efx_egg1")
		{
			Game.share ().can_efx_egg = false;
			Destroy (this.gameObject);
		}
	}
}
