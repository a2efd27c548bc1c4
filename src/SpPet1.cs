/*
 * Toggles pet 1's flash object in a loop: hidden for 3 s of fixed time, then shown for 0.8 s with
 * the flash sound if sound is on, then hidden again. Nothing advances once Game.game_end is 1.
 */
using UnityEngine;

public class SpPet1 : MonoBehaviour
{
    public GameObject flash;
    private bool in_flash;
    private float flash_time;
    /// <summary>
    /// Starts at 0 as a field default, since Awake doesn't set it.
    /// </summary>
    private float count_flash;
    private void Awake()
    {
        flash.SetActive(false);
        in_flash = false;
        flash_time = 0;
    }

    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }

        if (in_flash)
        {
            flash_time += Time.fixedDeltaTime;
            if (flash_time >= 0.8)
            {
                in_flash = false;
                flash_time = 0;
                flash.SetActive(false);
            }
        }
        else
        {
            count_flash += Time.fixedDeltaTime;
            if (count_flash >= 3f)
            {
                in_flash = true;
                count_flash = 0;
                flash.SetActive(true);

                if (Menu.is_sound == 1)
                {
                    Game.share().as_flash.Play();
                }
            }
        }
    }

}
