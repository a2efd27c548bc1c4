/*
 * Every 4 - 0.1 × (level - 1) seconds of running game time, for example 3.8 s at level 3, has
 * PetLayer drop an sp_shit object at pet 3.
 */
using UnityEngine;

public class SpPet3 : MonoBehaviour
{
    private float count_shit;
    private void Awake()
    {
        count_shit = 0;
    }

    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }
        count_shit += Time.fixedDeltaTime;

        float need_time = 4 - ((Menu.pet_lv[3] - 1) * 0.1f);

        if (count_shit >= need_time)
        {
            count_shit = 0;
            PetLayer.share().addShit_small();
        }
    }
}
