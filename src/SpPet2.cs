/*
 * Every few seconds, plays pet 2's push animation once and sets Game.can_push_small. The flag
 * stays set until the animation's COMPLETE event clears it and hides the push object.
 */
using UnityEngine;

public class SpPet2 : MonoBehaviour
{
    private float count_push;
    public DragonBones.UnityArmatureComponent push;
    private void Awake()
    {
        count_push = 0;

        this.push.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }
        count_push += Time.fixedDeltaTime;

        // The interval shrinks by 0.1 s per level above 1, so level 1 waits 4 s and level 20 waits
        // 2.1 s.
        float need_time = 4 - ((Menu.pet_lv[2] - 1) * 0.1f);

        if (count_push >= need_time)
        {
            count_push = 0;
            this.push.gameObject.SetActive(true);
            this.push.animation.Play("push", 1);
            // 添加事件监听函数。
            this.push.AddDBEventListener(DragonBones.EventObject.COMPLETE, EventHandler);
            Game.share().can_push_small = true;
        }
    }


    public void EventHandler(string type, DragonBones.EventObject eventObject)
    {
        // Only completion of the push animation ends the window.
        if (eventObject.animationState.name == "push")
        {
            Game.share().can_push_small = false;
            this.push.gameObject.SetActive(false);
        }
    }
}
