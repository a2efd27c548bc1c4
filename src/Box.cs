/*
 * A box enemy chases the role by tweening toward its position every physics step unless a push is
 * active. Trigger contacts either push it away from the role with a force or subtract hit points
 * scaled by hit_bs. When hit points reach zero it reports a death and a gold drop to Game at its
 * position and destroys itself. The flash and push flags act as cooldowns that FixedUpdate clears
 * after 0.02 s and 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Box : MonoBehaviour
{
	public int box_index;
	public Text txt_hp;
	public int box_hp;
	float flah_hit_time2;
	bool be_hit_flash2;
	float flah_hit_time;
	bool be_hit_flash;
	float push_time2;
	bool be_push2;
	float push_time;
	bool be_push;
	int hit_bs;
	public Rigidbody2D box_rb;
	public GameObject img_shit;

	void Awake()
	{
		// hit_bs multiplies all damage except efx_egg's; it starts at 1 and becomes 2 after a
		// "shit" contact.
		hit_bs = 1;
		flah_hit_time2 = 0;
		be_hit_flash2 = false;
		flah_hit_time = 0;
		be_hit_flash = false;
		push_time2 = 0;
		be_push2 = false;
		push_time = 0;
		be_push = false;
		img_shit.SetActive (false);
	}

	////init
	public void initBox(int t_hp)
	{
		// FixedUpdate also rewrites this label each step, so later hp changes show up without
		// calling this again.
		box_hp = t_hp;
		txt_hp.text = string.Empty + box_hp;
	}

	void FixedUpdate()
	{
		if(Game.game_end == 1)
		    return;

		txt_hp.text = string.Empty + box_hp;

		if (!be_push2 && !be_push)
		{
			// The duration is distance/20, about 20 units per second; a box 100 units away gets a
			// 5 s tween, restarted each step toward the role's current position.
			float disx = (transform.localPosition - Game.share ().sp_role.transform.localPosition).magnitude;
			transform.DOLocalMove( Game.share().sp_role.transform.localPosition , disx/20);
			// Zeroing velocity keeps leftover push force from fighting the tween.
			box_rb.velocity = new Vector3 (0, 0, 0);
		}


		if(be_hit_flash2)
		{
			flah_hit_time2 += Time.fixedDeltaTime;
			// A flash hit is accepted again only once more than 0.02 s has passed.
			if(flah_hit_time2 > 0.02f)
			{
				flah_hit_time2 = 0;
				be_hit_flash2 = false;
			}
		}

		if(be_hit_flash)
		{
			flah_hit_time += Time.fixedDeltaTime;
			if(flah_hit_time > 0.02f)
			{
				flah_hit_time = 0;
				be_hit_flash = false;
			}
		}

		if(be_push2)
		{
			push_time2 += Time.fixedDeltaTime;
			// Chasing stays paused while a push flag is set, so the force can carry the box for
			// about 0.5 s.
			if(push_time2 > 0.5f)
			{
				push_time2 = 0;
				be_push2 = false;
			}
		}

		if(be_push)
		{
			push_time += Time.fixedDeltaTime;
			if(push_time > 0.5f)
			{
				push_time = 0;
				be_push = false;
			}
		}
	}

	void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.tag == "efx_push" && Game.share().can_push && !be_push)
		{
			be_push = true;
			push_time = 0;
			// Stops the chase tween so it does not override the push force.
			transform.DOKill ();
			Vector3 role_pos = Game.share ().sp_role.transform.localPosition;
			Vector3 box_pos = this.transform.localPosition;
			Vector3 dir = box_pos-role_pos ;   
			// Vector3.Angle is unsigned (0–180). Negating it when the box is right of the role
			// makes rotating up by it point along dir: box to the right gives dir (1,0), angle 90
			// becomes -90, and the rotated up vector is (1,0).
			float angle = Vector3.Angle(dir, Vector3.up);

			if (box_pos.x > role_pos.x) {
				angle = -angle;
			}


			Vector2 push_dir = Quaternion.Euler(0, 0, angle)* Vector2.up;
			// The large push uses a force of 150; the small push uses 75.
			box_rb.AddForce(new Vector2 (push_dir.x*150, push_dir.y*150));
		}
		if (collision.tag == "push_small" && Game.share().can_push_small && !be_push2)
		{
			be_push2 = true;
			push_time2 = 0;
			transform.DOKill ();
			Vector3 role_pos = Game.share ().sp_role.transform.localPosition;
			Vector3 box_pos = this.transform.localPosition;
			Vector3 dir = box_pos-role_pos ;   
			float angle = Vector3.Angle(dir, Vector3.up);

			if (box_pos.x > role_pos.x) {
				angle = -angle;
			}
			Debug.Log ("angle = " + angle);

			Vector2 push_dir = Quaternion.Euler(0, 0, angle)* Vector2.up;

			box_rb.AddForce(new Vector2 (push_dir.x*75, push_dir.y*75));
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "role")
		{
			// Freezes time before handing control to the relive flow.
			Time.timeScale = 0;
			Game.share ().dealRelive ();
		}
		if (collision.tag == "egg" && box_hp > 0)
		{
			// Damage comes from game_data row 0 at the chick level minus one, so level 1 reads
			// index 0, multiplied by hit_bs.
			int hit = (int)Menu.game_data[0][Menu.game_chick_lv[1]-1] * hit_bs;
			box_hp -= hit;

			Game.share().gameGetScore (hit);

			if (box_hp <= 0) {
				// Clamped so the label never shows a negative value after overkill.
				box_hp = 0;
				Game.share().addBoxDead (this.transform.localPosition);
				Game.share().addGoldChick (this.transform.localPosition);
				Destroy (this.gameObject);
			}
		}
		if (collision.tag == "egg_small" && box_hp > 0)
		{
			int hit = Menu.pet_lv[0] * hit_bs;
			box_hp -= hit;

			Game.share().gameGetScore (hit);

			if (box_hp <= 0) {
				box_hp = 0;
				Game.share().addBoxDead (this.transform.localPosition);
				Game.share().addGoldChick (this.transform.localPosition);
				Destroy (this.gameObject);
			}
		}
		// Only the first flash contact per cooldown deals damage.
		if (collision.tag == "flah_small" && !be_hit_flash2)
		{
			be_hit_flash2 = true;
			flah_hit_time2 = 0;

			if(box_hp > 0)
			{
				int hit = Menu.pet_lv[1] * hit_bs;
				box_hp -= hit;

				Game.share().gameGetScore (hit);

				if (box_hp <= 0) {
					box_hp = 0;
					Game.share().addBoxDead (this.transform.localPosition);
					Game.share().addGoldChick (this.transform.localPosition);
					Destroy (this.gameObject);
				}
			}
		}
		if (collision.tag == "flash" && !be_hit_flash)
		{
			be_hit_flash = true;
			flah_hit_time = 0;

			if(box_hp > 0)
			{
				int hit = (int)Menu.game_data[0][Menu.game_chick_lv[1]-1] * hit_bs;
				box_hp -= hit;

				Game.share().gameGetScore (hit);

				if (box_hp <= 0) {
					box_hp = 0;
					Game.share().addBoxDead (this.transform.localPosition);
					Game.share().addGoldChick (this.transform.localPosition);
					Destroy (this.gameObject);
				}
			}
		}
		if (collision.tag == "shit")
		{
			hit_bs = 2;
			img_shit.SetActive (true);
			// Consumes the "shit" object so it doubles damage only once.
			Destroy (collision.gameObject);
		}
		if (collision.tag == "efx_egg" && Game.share().can_efx_egg && box_hp > 0)
		{
			// Deals exactly the remaining hp, so this hit always kills and scores that amount.
			int hit = box_hp;
			box_hp -= hit;

			Game.share().gameGetScore (hit);

			if (box_hp <= 0) {
				box_hp = 0;
				Game.share().addBoxDead (this.transform.localPosition);
				Game.share().addGoldChick (this.transform.localPosition);
				Destroy (this.gameObject);
			}
		}
	}

	void OnDestroy()
	{
		// Kills tweens on this transform so DOTween stops animating a destroyed object.
		transform.DOKill ();
	}
}
