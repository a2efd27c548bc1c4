/*
 * Every 2 s of fixed time while the game runs, tells PetLayer to shoot a small egg from pet 0.
 */
using UnityEngine;

public class SpPet0 : MonoBehaviour
{
    private float count_shoot;
    private void Awake()
    {
        count_shoot = 0;
    }

    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }
        count_shoot += Time.fixedDeltaTime;
        if (count_shoot >= 2)
        {
            count_shoot = 0;
            PetLayer.share().addEgg_small();
         
        }
    }

}
