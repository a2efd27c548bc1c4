/*
 * Keeps Game.can_push true from Awake until the single "push" animation completes, enabling Box's
 * efx_push force, then clears it and self-destructs.
 */
using UnityEngine;
using DragonBones;

public class EfxPush : MonoBehaviour
{
	public UnityArmatureComponent sp_efx;

	void Awake ()
	{
		sp_efx.animation.Play ("push", 1);
		sp_efx.AddDBEventListener("complete", EventHandler);
		Game.share ().can_push = true;
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void EventHandler( string type,EventObject eventObject )
	{
		if(eventObject.animationState.name == "push")
		{
			Game.share ().can_push = false;
			Destroy (this.gameObject);
		}
	}
}
