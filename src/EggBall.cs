/*
 * A ball bounces off four boundary triggers by reversing one velocity component, plays a hit sound
 * when sound is on, and destroys itself after more than 10 bounces or on touching "side".
 */
using UnityEngine;

public class EggBall : MonoBehaviour
{
	public Rigidbody2D rb;
	int coll_count;

	void Awake()
	{
		coll_count = 0;
	}

	void FixedUpdate()
	{
		// The check runs in FixedUpdate, so the ball is destroyed on the physics step after its
		// 11th bounce.
		if(coll_count > 10)
		{
			Destroy (this.gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "b_u")
		{
			if (Menu.is_sound == 1) {
				Game.share ().as_hit.Play ();
			}
			// Top and bottom walls flip y; left and right walls flip x.
			rb.velocity = new Vector3(rb.velocity.x, -rb.velocity.y ,0);
			coll_count++;
		}
		if (collision.tag == "b_d")
		{
			if (Menu.is_sound == 1) {
				Game.share ().as_hit.Play ();
			}
			rb.velocity = new Vector3 (rb.velocity.x, -rb.velocity.y, 0);
			coll_count++;
		}
		if (collision.tag == "b_l")
		{
			if (Menu.is_sound == 1) {
				Game.share ().as_hit.Play ();
			}
			rb.velocity = new Vector3 (-rb.velocity.x, rb.velocity.y, 0);
			coll_count++;
		}
		if (collision.tag == "b_r")
		{
			if (Menu.is_sound == 1) {
				Game.share ().as_hit.Play ();
			}
			rb.velocity = new Vector3(-rb.velocity.x, rb.velocity.y ,0);
			coll_count++;
		}
		if (collision.gameObject.tag == "side")
		{
			Destroy (this.gameObject);
		}
	}
}
