/*
 * Runs one play session. FixedUpdate spawns a box every 0.6 s and an item every 15 s, moves the
 * role by pointer drag and refreshes the score and gold labels. dealRelive plays the death effect
 * and offers one relive; the AdMob rewarded-video reward clears the boxes and resumes play.
 * Declining, or a later death, goes to dealEnd, which saves best score and gold, rolls a 7x or 10x
 * payout and may show an interstitial. A finished Unity Ads video then pays the extra gold through
 * getVideoGold. dealEnd sets the static game_end flag to 1, which stops both update loops.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using DG.Tweening;
using GoogleMobileAds.Api;

public class Game : MonoBehaviour
{
    public Canvas main_canvas;
    /// <summary>
    /// Static, set outside this class; while true, FixedUpdate treats pointer movement as a drag of
    /// the role.
    /// </summary>
    public static bool pressBtn;
    public Vector2 start_press_pos;

    /// <summary>
    /// 0 while playing and 1 once dealEnd has run; Update and FixedUpdate return at once on 1.
    /// </summary>
    public static int game_end;

    public GameObject sp_role;

    public GameObject sp_layer;
    public GameObject pet_layer;
    public GameObject ui_relive;
    public GameObject ui_end;
    public GameObject ui_layer;
    public GameObject item_layer;

    public GameObject[] pos;

    public bool can_efx_egg;
    public bool can_push_small;
    public bool can_push;
    float counter_add;

    /// <summary>
    /// Relives already granted; dealRelive offers the relive panel only while this is 0.
    /// </summary>
    int relive_count;

    double lastTime;
    float count_end;
    /// <summary>
    /// End-delay state: 0 idle, 1 counting real seconds after the relive panel is closed, 2 once
    /// dealEnd has been called from Update.
    /// </summary>
    int end_state_index;
    /// <summary>
    /// Payout multiplier rolled in dealEnd, either 7 or 10.
    /// </summary>
    int get_score_bs;
    /// <summary>
    /// Boxes spawned this session; every 10 raise box hp by one more multiple of the base.
    /// </summary>
    int box_show_num;

    public int get_score;
    float counter_item;

    public Text txt_gold;
    public Text txt_score;
    public UnityEngine.AudioSource as_hit;
    public UnityEngine.AudioSource as_box_dead;
    public UnityEngine.AudioSource as_chick;
    public UnityEngine.AudioSource as_role_dead;
    public UnityEngine.AudioSource as_flash;
    public UnityEngine.AudioSource as_egg;
    public UnityEngine.AudioSource as_eat;
    public UnityEngine.AudioSource as_push;

    private static Game instance;

    GoogleMobileAds.Api.InterstitialAd interstitial;
    GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;

    void Awake()
    {
        DOTween.Init();
        Application.targetFrameRate = 60;
        // share() returns whichever Game ran Awake last.
        instance = this;

        initAdmob();
        Advertisement.Initialize(Menu.unity_ads);

        can_push_small = false;
        can_efx_egg = false;
        can_push = false;
        counter_add = 0;
        relive_count = 0;
        ui_relive.SetActive(false);
        ui_end.SetActive(false);
        lastTime = Time.realtimeSinceStartup;
        count_end = 0;
        end_state_index = 0;
        box_show_num = 0;

        get_score = 0;
        txt_gold.text = "" + Menu.game_gold;
        txt_score.text = "" + get_score;
        Game.game_end = 0;
    }

    public static Game share()
    {
        return instance;
    }

    public void Update()
    {
        if (Game.game_end == 1)
        {
            return;
        }

        // Real seconds since the previous Update, so the end delay still runs when Time.timeScale
        // is 0.
        float d = Time.realtimeSinceStartup - (float)lastTime;

        if (end_state_index == 1)
        {
            this.count_end += d;

            // Once count_end reaches 1, about one real second after btnRelive_close, dealEnd runs;
            // moving to state 2 keeps it from running twice.
            if (this.count_end >= 1)
            {
                end_state_index = 2;
                dealEnd();
            }
        }

        // Refreshed every non-ended frame, so d covers only one frame.
        this.lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Gold rises along with score during play, so the score is already banked once before any
    /// end-screen multiplier.
    /// </summary>
    public void gameGetScore(int num)
    {
        get_score += num;
        Menu.game_gold += num;
    }

    void FixedUpdate()
    {
        if (Game.game_end == 1)
        {
            return;
        }
        counter_item += Time.fixedDeltaTime;

        // Fixed-time counters: items every 15 s and boxes every 0.6 s of scaled game time, and
        // both stop while Time.timeScale is 0.
        if (counter_item > 15)
        {
            counter_item = 0;
            addItem();
        }
        counter_add += Time.fixedDeltaTime;

        if (counter_add > 0.6)
        {
            counter_add = 0;
            addBox();
        }

        if (pressBtn == true)
        {
            Vector2 cur_pos = Input.mousePosition;
            Vector2 off_pos = cur_pos - start_press_pos;
            // The anchor moves each step, so the role follows the pointer's incremental movement
            // rather than its offset from the first press.
            start_press_pos = cur_pos;
            float postx = sp_role.transform.localPosition.x + off_pos.x;
            float posty = sp_role.transform.localPosition.y + off_pos.y;

            // Keeps the role inside a 640 x 1136 area centred on its parent; for example x 350
            // becomes 320.
            if (postx < -320) { postx = -320; }
            if (postx > 320) { postx = 320; }
            if (posty < -568) { posty = -568; }
            if (posty > 568) { posty = 568; }

            sp_role.transform.localPosition = new Vector3(postx, posty, 0);
        }

        txt_gold.text = "" + Menu.game_gold;
        txt_score.text = "" + get_score;
    }

    public void getVideoRelive()
    {
        // Called from the AdMob reward callback; only objects tagged "box" are removed, so other
        // sp_layer content stays.
        sp_role.GetComponent<Role>().roleRelive();

        RectTransform[] child_rt = this.sp_layer.GetComponentsInChildren<RectTransform>();

        for (int i = 0; i < child_rt.Length; i++)
        {
            if (child_rt[i].tag == "box")
            {
                GameObject.Destroy(child_rt[i].gameObject);
            }
        }
        this.ui_relive.SetActive(false);
        this.relive_count++;
        // Restores normal time in case play was paused while the relive panel was up.
        Time.timeScale = 1;
    }

    public void btnRelive_continue()
    {
        ShowRewardBasedVideo();
    }

    public void btnRelive_close()
    {
        // Swaps the panel image and hides both buttons, then state 1 makes Update call dealEnd
        // after one real second.
        ui_relive.transform.Find("img").GetComponent<Image>().sprite = Resources.Load("img_end7", typeof(Sprite)) as Sprite;
        ui_relive.transform.Find("btn_continue").gameObject.SetActive(false);
        ui_relive.transform.Find("btn_close").gameObject.SetActive(false);
        this.end_state_index = 1;
    }

    public void dealRelive()
    {
        sp_role.GetComponent<Role>().img_dead.SetActive(true);
        as_role_dead.Play();

        // First death shows the relive offer; any later death ends the game at once.
        if (relive_count == 0)
        {
            ui_relive.transform.Find("img").GetComponent<Image>().sprite = Resources.Load("img_end6", typeof(Sprite)) as Sprite;
            ui_relive.transform.Find("btn_continue").gameObject.SetActive(true);
            ui_relive.transform.Find("btn_close").gameObject.SetActive(true);

            ui_relive.SetActive(true);
        }
        else
        {
            dealEnd();
        }
    }

    public void btnEnd_back()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    public void getVideoGold()
    {
        // Multiplier minus one, because the base score was already added to gold during play:
        // score 150 at 10x gives 150 * 9 = 1350 more, 1500 in all from this run.
        int get_gold = this.get_score * (get_score_bs - 1);
        this.ui_end.transform.Find("txt_bs").gameObject.SetActive(false);
        this.ui_end.transform.Find("btn_bs").gameObject.SetActive(false);
        this.ui_end.transform.Find("img_bs").gameObject.SetActive(false);

        Menu.game_gold += get_gold;
        PlayerPrefs.SetInt("game_gold", Menu.game_gold);
        txt_gold.text = "" + Menu.game_gold;

        // One coin sprite per full 100 gold; 1350 gold spawns 13 coins at random spots on the end
        // panel.
        for (int i = 0; i < get_gold / 100; i++)
        {
            GameObject quad = (GameObject)Instantiate(Resources.Load("Pre/sp_gold"), new Vector3(UnityEngine.Random.Range(-230, 230), UnityEngine.Random.Range(-270, -40), 0), Quaternion.Euler(0, 0, 0));
            quad.transform.SetParent(this.ui_end.transform, false);
        }
    }

    public void btnEnd_bs()
    {
        showVideoReward();
    }

    public void dealEnd()
    {
        // Clears everything GetComponentsInChildren returns under sp_layer and then pet_layer,
        // boxes and effects included.
        RectTransform[] child_rt = this.sp_layer.GetComponentsInChildren<RectTransform>();
        for (int i = 0; i < child_rt.Length; i++)
        {
            GameObject.Destroy(child_rt[i].gameObject);
        }
        child_rt = this.pet_layer.GetComponentsInChildren<RectTransform>();
        for (int i = 0; i < child_rt.Length; i++)
        {
            GameObject.Destroy(child_rt[i].gameObject);
        }

        Time.timeScale = 1;
        Game.game_end = 1;

        // 50% chance each of 7x and 10x; txt_bs shows score times that multiplier, and img_bs
        // shows the matching sprite.
        get_score_bs = 7;
        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            get_score_bs = 10;
        }
        
        // Best score is saved only when beaten; gold is saved on every end.
        if (get_score > Menu.best_score)
        {
            Menu.best_score = get_score;
            PlayerPrefs.SetInt("best_score", Menu.best_score);
        }

        PlayerPrefs.SetInt("game_gold", Menu.game_gold);

        ui_end.transform.Find("txt_score").GetComponent<Text>().text = "" + get_score;
        ui_end.transform.Find("txt_best").GetComponent<Text>().text = "" + Menu.best_score;
        ui_end.transform.Find("txt_bs").GetComponent<Text>().text = "" + (get_score * get_score_bs);

        if (get_score_bs == 7)
        {
            ui_end.transform.Find("img_bs").GetComponent<Image>().sprite = Resources.Load("img_end0", typeof(Sprite)) as Sprite;
        }

        if (get_score_bs == 10)
        {
            ui_end.transform.Find("img_bs").GetComponent<Image>().sprite = Resources.Load("img_end1", typeof(Sprite)) as Sprite;
        }

        ui_end.transform.Find("txt_bs").gameObject.SetActive(false);
        ui_end.transform.Find("btn_bs").gameObject.SetActive(false);
        ui_end.transform.Find("img_bs").gameObject.SetActive(false);

        // The multiplier offer appears only for scores above 100 and when a Unity Ads video is
        // ready; otherwise it stays hidden.
        if (this.get_score > 100 && Advertisement.IsReady() == true)
        {
            ui_end.transform.Find("txt_bs").gameObject.SetActive(true);
            ui_end.transform.Find("btn_bs").gameObject.SetActive(true);
            ui_end.transform.Find("img_bs").gameObject.SetActive(true);
        }
        ui_end.SetActive(true);

        // Shows an interstitial when the persisted count is 2, 5, 8 and so on, that is on every
        // third game end.
        if (Menu.chaping_count % 3 == 2)
        {
            showInser();
        }
        Menu.chaping_count++;
        PlayerPrefs.SetInt("chaping_count", Menu.chaping_count);
    }

    public void addItem()
    {
        // int Range excludes the upper bound, so 0-3 picks egg, fire, flash or pi with equal
        // chance.
        int rand = Random.Range(0, 4);
        float x = Random.Range(-280f, 280f);
        float y = Random.Range(-450f, 450f);
        string typename = "Pre/item_egg";

        if (rand == 1)
        {
            typename = "Pre/item_fire";
        }

        if (rand == 2)
        {
            typename = "Pre/item_flash";
        }

        if (rand == 3)
        {
            typename = "Pre/item_pi";
        }

        GameObject item = (GameObject)Instantiate(Resources.Load(typename), new Vector3(x, y, 0), Quaternion.Euler(0, 0, 0));
        item.transform.SetParent(item_layer.transform, false);
    }

    public void addBox()
    {
        int rand = Random.Range(0, 27);
        // 4-6 give box0 (3 in 5), 7 box1, 8 box2. Below, hp = box_type * game_data[0] entry * (1 +
        // box_show_num / 10) with integer division: type 7, entry 2, 25 boxes shown gives 7 * 2 *
        // 3 = 42.
        int box_type = Random.Range(4, 9);
        
        // rand spans 0-26, so pos needs at least 27 spawn points.
        Vector3 pos = this.pos[rand].transform.localPosition;
        string typename = "Pre/enemy_box0";
        if (box_type == 4 || box_type == 5 || box_type == 6)
        {
            typename = "Pre/enemy_box0";
        }
        if (box_type == 7)
        {
            typename = "Pre/enemy_box1";
        }
        if (box_type == 8)
        {
            typename = "Pre/enemy_box2";
        }

        //chick level add box hp
        int box_hp = box_type * (int)Menu.game_data[0][Menu.game_chick_lv[1] - 1] * (1 + this.box_show_num / 10);

        GameObject box = (GameObject)Instantiate(Resources.Load(typename), pos, Quaternion.Euler(0, 0, 0));
        box.transform.SetParent(sp_layer.transform, false);
        box.GetComponent<Box>().initBox(box_hp);
        box.transform.localScale = new Vector3(0.67f, 0.67f, 1);
        this.box_show_num++;
    }

    public void addBoxDead(Vector3 pos)
    {
        GameObject efx = (GameObject)Instantiate(Resources.Load("Pre/box_dead"), new Vector3(pos.x, pos.y, 0), Quaternion.Euler(0, 0, 0));
        efx.transform.SetParent(sp_layer.transform, false);
        efx.GetComponent<Efx>().initEfx("box_dead");

        if (Menu.is_sound == 1)
        {
            as_box_dead.Play();
        }
    }

    public void addGoldChick(Vector3 pos)
    {
        GameObject efx = (GameObject)Instantiate(Resources.Load("Pre/sp_gold"), new Vector3(pos.x, pos.y, 0), Quaternion.Euler(0, 0, 0));
        efx.transform.SetParent(ui_layer.transform, false);
    }

    public void showVideoReward()
    {
        // Does nothing when no Unity Ads video is ready, so the button press is lost.
        if (Advertisement.IsReady() == true)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show(options);
        }
    }

    /// <summary>
    /// Only a finished Unity Ads video pays gold; skipped and failed results just log.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Finished");
                getVideoGold();
                break;
            case ShowResult.Skipped:
                Debug.Log("Skipped");
                break;
            case ShowResult.Failed:
                Debug.LogError("Failed");
                break;
        }
    }

    /// <summary>
    /// AdMob rewarded video serves relives; its handlers are bound once here to the shared
    /// RewardBasedVideoAd instance, and the first load starts at once.
    /// </summary>
    public void initAdmob()
    {
        MobileAds.Initialize(Menu.admob_id);

        this.RequestInterstitial();

        rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        
        this.RequestRewardBasedVideo();
    }

    public void showInser()
    {
        // If no interstitial is loaded, nothing is shown this time and a fresh one is requested
        // for the next chance.
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
        else
        {
            this.RequestInterstitial();
        }
    }

    private void RequestInterstitial()
    {
        // Each request replaces the previous ad object, destroying it first, and binds new
        // handlers to the new one.
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        this.interstitial = new GoogleMobileAds.Api.InterstitialAd(Menu.admob_inser);

        this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        this.interstitial.OnAdClosed += this.HandleInterstitialClosed;

        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Requests again at once on load failure, and after closing so that a fresh ad is ready.
        this.RequestInterstitial();
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        this.RequestInterstitial();
    }

    private void ShowRewardBasedVideo()
    {
        // As with the interstitial, an unloaded video only triggers a new load, and the player
        // must press again.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
        {
            this.RequestRewardBasedVideo();
        }
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), Menu.admob_video);
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        //失败则重新请求
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        //关闭则重新请求下一次
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Granting the relive here, not in OnAdClosed, means closing the video early gives no
        // relive.
        getVideoRelive();
    }
}
