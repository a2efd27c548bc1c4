/*
 * A pickup effect that waits 0.4 s, plays the chick sound if sound is on, slides to local (-280,
 * 530) over 0.5 s and then destroys itself.
 */
using UnityEngine;
using DG.Tweening;

public class SpGold : MonoBehaviour
{
    void Awake()
    {
        var DG_seq = DOTween.Sequence();
        DG_seq.AppendInterval(0.4f);
        DG_seq.AppendCallback(move);
    }

    public void move()
    {
        if (Menu.is_sound == 1)
        {
            Game.share().as_chick.Play();
        }
        this.transform.DOLocalMove(new Vector3(-280, 530, 0), 0.5f).OnComplete(actOver);
    }

    public void actOver()
    {
        Destroy(this.gameObject);
    }
}
