/*
 * Drives the player's spinning role in the game scene. On each unpaused fixed step it turns by a
 * per-level amount, fires eggs on a per-level interval, and times out the fire and flash
 * power-ups. Both per-level values come from Menu.game_data, so Menu must have loaded its tables
 * first. Trigger contacts with tagged items play sounds, spawn effects on Game's item_layer or
 * start a power-up, then destroy the item.
 */
using UnityEngine;

public class Role : MonoBehaviour
{
    public float change_angle;
    public float role_angle;

    private float counter_shoot;

    public GameObject img_dead;



    public GameObject efx_fire;
    public GameObject efx_flash;
    public bool fire_state;
    public float fire_time;
    public bool flash_state;
    public float flash_time;


    private void Awake()
    {
        role_angle = 0;
        counter_shoot = 0;

        img_dead.SetActive(false);

        efx_fire.SetActive(false);
        efx_flash.SetActive(false);
        fire_state = false;
        fire_time = 0;
        flash_state = false;
        flash_time = 0;
    }

    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }

        // The turn per step comes from game_data[2] at track 2's level, so a value of 2 turns the
        // role 2 degrees every fixed step.
        change_angle = Menu.game_data[2][Menu.game_chick_lv[2] - 1];

        role_angle += change_angle;
        this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, role_angle));

        counter_shoot += Time.fixedDeltaTime;
        // game_data[1] at track 0's level is the shot interval in hundredths of a second, so a
        // value of 50 fires every 0.5 s. The counter resets to 0, which drops any overshoot.
        if (counter_shoot >= Menu.game_data[1][Menu.game_chick_lv[0] - 1] / 100)
        {
            counter_shoot = 0;
            addEgg();
        }


        // Fire lasts 5 s and flash lasts 3 s from their last pickup, because each pickup resets
        // the timer to 0.
        if (fire_state)
        {
            fire_time += Time.fixedDeltaTime;
            if (fire_time > 5)
            {
                fire_state = false;
                efx_fire.SetActive(false);
            }
        }

        if (flash_state)
        {
            flash_time += Time.fixedDeltaTime;
            if (flash_time > 3)
            {
                flash_state = false;
                efx_flash.SetActive(false);
            }
        }
    }


    /// <summary>
    /// With fire active it shoots three eggs at -10, 0 and +10 degrees from the role's angle;
    /// otherwise it shoots one. Each egg takes the role's local position before SetParent with
    /// worldPositionStays false, so those coordinates are read in sp_layer's space. Each egg gets a
    /// force of 300 along Vector2.down turned by its angle.
    /// </summary>
    public void addEgg()
    {
        if (fire_state)
        {
            for (int i = 0; i < 3; i++)
            {
                float[] temp_angle = { -10, 0, 10 };
                GameObject obj = Instantiate(Resources.Load("Pre/egg_ball")) as GameObject;
                obj.transform.localPosition = this.transform.localPosition;
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, role_angle + temp_angle[i]));
                obj.transform.SetParent(Game.share().sp_layer.transform, false);

                Vector2 direction = Quaternion.Euler(new Vector3(0, 0, role_angle + temp_angle[i])) * Vector2.down;
                obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(direction.x * 300, direction.y * 300));
            }
        }
        else
        {
            GameObject obj = Instantiate(Resources.Load("Pre/egg_ball")) as GameObject;
            obj.transform.localPosition = this.transform.localPosition;
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, role_angle));
            obj.transform.SetParent(Game.share().sp_layer.transform, false);

            Vector2 direction = Quaternion.Euler(new Vector3(0, 0, role_angle)) * Vector2.down;
            obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(direction.x * 300, direction.y * 300));
        }

    }

    public void roleRelive()
    {
        img_dead.SetActive(false);
    }

    /// <summary>
    /// Each tag is tested separately. item_egg and item_pi leave an effect at the item's position,
    /// item_fire and item_flash restart their power-up, and every branch destroys the item.
    /// item_fire plays only the eat sound.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "item_egg")
        {
            if (Menu.is_sound == 1)
            {
                Game.share().as_eat.Play();
                Game.share().as_egg.Play();
            }

            GameObject obj = Instantiate(Resources.Load("Pre/efx_egg")) as GameObject;
            obj.transform.localPosition = collision.transform.localPosition;
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, role_angle));
            obj.transform.SetParent(Game.share().item_layer.transform, false);

            Destroy(collision.gameObject);
        }

        if (collision.tag == "item_fire")
        {
            if (Menu.is_sound == 1)
            {
                Game.share().as_eat.Play();
            }

            efx_fire.SetActive(true);
            fire_time = 0;
            fire_state = true;
            Destroy(collision.gameObject);
        }

        if (collision.tag == "item_flash")
        {

            if (Menu.is_sound == 1)
            {
                Game.share().as_eat.Play();
                Game.share().as_flash.Play();
            }


            efx_flash.SetActive(true);
            flash_time = 0;
            flash_state = true;
            Destroy(collision.gameObject);
        }

        if (collision.tag == "item_pi")
        {

            if (Menu.is_sound == 1)
            {
                Game.share().as_eat.Play();
                Game.share().as_push.Play();
            }

            GameObject obj = Instantiate(Resources.Load("Pre/efx_push")) as GameObject;
            obj.transform.localPosition = collision.transform.localPosition;
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, role_angle));
            obj.transform.SetParent(Game.share().item_layer.transform, false);

            Destroy(collision.gameObject);
        }
    }
}
