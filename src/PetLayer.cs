/*
 * Holds up to four pets on a layer that orbits the role. Awake registers the instance that share()
 * returns and shows only pets above level 0. FixedUpdate spins the layer and each pet and drags
 * the layer toward Game's sp_role. The SpPet scripts call back into it to spawn projectiles at a
 * pet's spot.
 */
using UnityEngine;
using DG.Tweening;

public class PetLayer : MonoBehaviour
{
    private float all_angle;
    public GameObject[] sp_pet;
    private float[] pet_angle = new float[4];


    private static PetLayer instance;
    public static PetLayer share()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;

        all_angle = 0;

        for (int i = 0; i < 4; i++)
        {
            pet_angle[i] = 0;
            sp_pet[i].SetActive(false);

            if (Menu.pet_lv[i] > 0)
            {
                sp_pet[i].SetActive(true);
            }
        }
    }


    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }


        all_angle -= 1;
        this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, all_angle));

        // A new 0.5 s tween toward the role starts every fixed step, so the layer trails the role
        // instead of snapping to it.
        this.transform.DOLocalMove(Game.share().sp_role.transform.localPosition, 0.5f);


        for (int i = 0; i < 4; i++)
        {
            if (Menu.pet_lv[i] > 0)
            {
                // Pets turn faster with level, at 3 + 0.2 × level degrees per step, so level 5
                // turns 4 degrees.
                pet_angle[i] += 3 + Menu.pet_lv[i] * 0.2f;

                sp_pet[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, pet_angle[i]));
            }
        }
    }


    public void addEgg_small()
    {

        // The egg heads along pet 0's spin plus the layer's spin. Its position goes from layer
        // space to world to canvas-local, and the local values are kept when it is parented to
        // sp_layer.
        var tt_angle = pet_angle[0] + all_angle;

        Vector3 world_pos = transform.TransformPoint(sp_pet[0].transform.localPosition);
        Vector3 canvas_pos = Game.share().main_canvas.transform.InverseTransformPoint(world_pos);



        GameObject obj = Instantiate(Resources.Load("Pre/egg_ball_small"), canvas_pos, Quaternion.Euler(new Vector3(0, 0, tt_angle))) as GameObject;
        obj.transform.SetParent(Game.share().sp_layer.transform, false);

        Vector2 direction = Quaternion.Euler(new Vector3(0, 0, tt_angle)) * Vector2.down;
        obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(direction.x * 300, direction.y * 300));
    }

    public void addShit_small()
    {
        Vector3 world_pos = transform.TransformPoint(sp_pet[3].transform.localPosition);
        Vector3 canvas_pos = Game.share().main_canvas.transform.InverseTransformPoint(world_pos);

        GameObject obj = Instantiate(Resources.Load("Pre/sp_shit"), canvas_pos, Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        obj.transform.SetParent(Game.share().sp_layer.transform, false);
    }
}
