/*
 * Runs the main menu: it loads saved progress from PlayerPrefs, reads two CSV tables into static
 * lists that Role and the pet scripts also read, and drives the upgrade, pet and settings panels.
 * Awake sets Time.timeScale to 0 and starts a coroutine that parses game_data.csv, then
 * pet_data.csv, then calls Start1, which builds the UI and restores timeScale to 1. Each purchase
 * spends game_gold, saves the new level and gold at once, and redraws its panel; a shortfall opens
 * the ui_ts panel instead. Locked pets also count down a free-unlock timer measured from the first
 * launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public static string admob_id = "ca-app-pub-0000000000000000~0000000000";
    public static string admob_inser = "ca-app-pub-0000000000000000/0000000000";
    public static string admob_video = "ca-app-pub-0000000000000000/0000000000";



    public static string unity_ads = "0000000";



    /// <summary>
    /// Chick levels run from 1 to MAX_LV and tables are read at index level - 1, so each game_data
    /// column that Role reads needs MAX_LV rows. The cost column is read only below MAX_LV.
    /// </summary>
    public static int MAX_LV = 20;
    /// <summary>
    /// Pet levels run 0..MAX_PET_LV, where 0 means locked; pet_data[i] needs MAX_PET_LV + 1 entries,
    /// index 0 being the unlock price and index n the cost of going from level n to n+1.
    /// </summary>
    public static int MAX_PET_LV = 20;
    /// <summary>
    /// These are static so game-scene scripts share them; for example, is_sound gates every sound.
    /// Awake reloads each one from the PlayerPrefs key of the same name.
    /// </summary>
    public static int game_gold;
    public static int is_sound;
    public static int best_score;
    public static int chaping_count;
    /// <summary>
    /// Stored as game_chick_lv0..2 with a default of 1; Role reads track 0 for its shot interval
    /// and track 2 for its spin.
    /// </summary>
    public static int[] game_chick_lv = new int[3];
    /// <summary>
    /// Defaults to 0, which means locked; PetLayer shows only pets above 0.
    /// </summary>
    public static int[] pet_lv = new int[4];


    public GameObject[] btn_up;
    public Text txt_gold;
    public GameObject ui_ts;
    public GameObject ui_set;
    public GameObject ui_chick;
    public GameObject[] sp_chick;
    public GameObject[] sp_pet;

    /// <summary>
    /// Seconds until each locked pet unlocks for free; refreshFreeTime sets it and FixedUpdate
    /// ticks it down.
    /// </summary>
    private int[] free_need_time = new int[4];
    /// <summary>
    /// Seconds-since-1970 stamp of the first launch; every pet's free wait counts from it.
    /// </summary>
    private long free_sys_time;
    private int in_free_state;



    /// <summary>
    /// game_data[c] is CSV column c + 1 as floats, with the first data row at index 0; game_data[3]
    /// holds the chick upgrade costs.
    /// </summary>
    public static List<List<float>> game_data = new List<List<float>>();

    public static List<List<int>> pet_data = new List<List<int>>();

    private void Awake()
    {
        Application.targetFrameRate = 60;
        is_sound = PlayerPrefs.GetInt("is_sound", 1);
        game_gold = PlayerPrefs.GetInt("game_gold", 0);
        best_score = PlayerPrefs.GetInt("best_score", 0);
        chaping_count = PlayerPrefs.GetInt("chaping_count", 0);

        for (int i = 0; i < 3; i++)
        {
            game_chick_lv[i] = PlayerPrefs.GetInt("game_chick_lv" + i, 1);
        }

        for (int i = 0; i < 4; i++)
        {
            pet_lv[i] = PlayerPrefs.GetInt("pet_lv" + i, 0);
        }

        // The long is kept as a string because PlayerPrefs stores ints; 0 means no stamp yet, so
        // the current time is saved.
        free_sys_time = Int64.Parse(PlayerPrefs.GetString("free_sys_time", "0"));
        if (free_sys_time == 0)
        {
            free_sys_time = getSysTime();
            PlayerPrefs.SetString("free_sys_time", free_sys_time.ToString());
        }
        txt_gold.text = "" + game_gold;

        // Holds FixedUpdate off until Start1 runs: before refreshFreeTime fills free_need_time it
        // is 0, and a single tick would drop it to -1 and unlock every locked pet.
        Time.timeScale = 0;
        readCSV();
    }

    private float totalTime_free;

    public AudioSource as_open;

    /// <summary>
    /// ReadTxt calls this once both tables are parsed; the timers are filled before time restarts.
    /// </summary>
    public void Start1()
    {
        txt_gold.text = "" + game_gold;
        refrushUI();

        refrushSet();

        ui_ts.SetActive(false);
        ui_set.SetActive(false);
        ui_chick.SetActive(false);

        totalTime_free = 0;
        refreshFreeTime();
        Time.timeScale = 1;
    }




    /// <summary>
    /// Below MAX_LV a button shows the next cost, game_data[3][level - 1], so level 1 shows entry
    /// 0. At MAX_LV the button is disabled, which is what keeps btnUp from running at the last
    /// level.
    /// </summary>
    public void refrushUI()
    {
        for (int i = 0; i < 3; i++)
        {
            btn_up[i].transform.Find("txt").GetComponent<Text>().text = "" + game_chick_lv[i];
            if (game_chick_lv[i] < MAX_LV)
            {
                btn_up[i].transform.Find("txt_gold").GetComponent<Text>().text = "" + game_data[3][game_chick_lv[i] - 1];
                btn_up[i].transform.Find("img").gameObject.SetActive(true);
                btn_up[i].GetComponent<Button>().interactable = true;
            }
            else
            {
                btn_up[i].transform.Find("txt_gold").GetComponent<Text>().text = "MAX";
                btn_up[i].transform.Find("img").gameObject.SetActive(false);
                btn_up[i].GetComponent<Button>().interactable = false;
            }
        }
    }

    private void FixedUpdate()
    {
        txt_gold.text = "" + game_gold;
        if (ui_chick.activeSelf)
        {
            refrushChick();
        }

        // Runs the unlock countdown once per second of fixed time; resetting the total to 0 drops
        // any fraction past a second.
        totalTime_free += Time.fixedDeltaTime;
        if (totalTime_free >= 1)
        {
            totalTime_free = 0;
            for (int i = 0; i < 4; i++)
            {
                if (pet_lv[i] == 0)
                {
                    // When the wait reaches zero the pet unlocks at level 1 and is saved, with no
                    // gold spent.
                    free_need_time[i]--;
                    if (free_need_time[i] <= 0)
                    {
                        free_need_time[i] = 0;

                        pet_lv[i] = 1;
                        PlayerPrefs.SetInt("pet_lv" + i, pet_lv[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A locked pet loops its efx{i} DragonBones animation (play count -1) over the img_pet0
    /// sprite; an unlocked pet shows its sp_pet{i} sprite and level. refrushChick then fills in the
    /// prices.
    /// </summary>
    public void initChick()
    {
        for (int i = 0; i < 4; i++)
        {
            if (pet_lv[i] == 0)
            {
                sp_chick[i].transform.Find("pet").GetComponent<DragonBones.UnityArmatureComponent>().animation.Play("efx" + i, -1);
                sp_chick[i].transform.Find("pet").gameObject.SetActive(true);
                sp_chick[i].transform.Find("img_sp").gameObject.SetActive(false);
                sp_pet[i].GetComponent<Image>().sprite = Resources.Load("img_pet0", typeof(Sprite)) as Sprite;
                sp_pet[i].transform.Find("txt").gameObject.SetActive(false);
                sp_pet[i].transform.Find("img").gameObject.SetActive(false);
            }
            else
            {
                sp_chick[i].transform.Find("img_sp").GetComponent<Image>().sprite = Resources.Load("sp_pet" + i, typeof(Sprite)) as Sprite;
                sp_chick[i].transform.Find("pet").gameObject.SetActive(false);
                sp_chick[i].transform.Find("img_sp").gameObject.SetActive(true);
                sp_pet[i].GetComponent<Image>().sprite = Resources.Load("sp_pet" + i, typeof(Sprite)) as Sprite;
                sp_pet[i].transform.Find("txt").GetComponent<Text>().text = "" + pet_lv[i];
                sp_pet[i].transform.Find("txt").gameObject.SetActive(true);
                sp_pet[i].transform.Find("img").gameObject.SetActive(true);
            }
        }
        refrushChick();
    }

    /// <summary>
    /// Runs each fixed step while the panel is open. Locked pets show the unlock price
    /// pet_data[i][0] and the wait as hh:mm:ss, so 3725 s gives 01:02:05. Unlocked pets show
    /// pet_data[i][level]; at MAX_PET_LV the price is hidden and btn_open is disabled.
    /// </summary>
    public void refrushChick()
    {
        for (int i = 0; i < 4; i++)
        {
            if (pet_lv[i] == 0)
            {
                sp_chick[i].transform.Find("txt_gold").GetComponent<Text>().text = "" + pet_data[i][0];
                sp_chick[i].transform.Find("img0").gameObject.SetActive(true);
                sp_chick[i].transform.Find("img1").gameObject.SetActive(true);
                sp_chick[i].transform.Find("txt_time").gameObject.SetActive(true);
                sp_chick[i].transform.Find("txt_lv").gameObject.SetActive(false);
                sp_chick[i].transform.Find("txt_time").GetComponent<Text>().text = string.Format("{0:d2}:{1:d2}:{2:d2}", free_need_time[i] / 60 / 60, free_need_time[i] / 60 % 60, free_need_time[i] % 60);
            }
            else
            {
                sp_chick[i].transform.Find("txt_gold").GetComponent<Text>().text = "" + pet_data[i][pet_lv[i]];
                sp_chick[i].transform.Find("img1").gameObject.SetActive(false);
                sp_chick[i].transform.Find("txt_time").gameObject.SetActive(false);
                sp_chick[i].transform.Find("txt_lv").gameObject.SetActive(true);
                sp_chick[i].transform.Find("img0").gameObject.SetActive(true);
                sp_chick[i].transform.Find("txt_gold").gameObject.SetActive(true);

                if (pet_lv[i] < MAX_PET_LV)
                {
                    sp_chick[i].transform.Find("btn_open").GetComponent<Button>().interactable = true;
                    sp_chick[i].transform.Find("txt_lv").GetComponent<Text>().text = "Lv." + pet_lv[i] + " => Lv." + (pet_lv[i] + 1);
                }
                else
                {
                    sp_chick[i].transform.Find("img0").gameObject.SetActive(false);
                    sp_chick[i].transform.Find("txt_gold").gameObject.SetActive(false);
                    sp_chick[i].transform.Find("btn_open").GetComponent<Button>().interactable = false;
                    sp_chick[i].transform.Find("txt_lv").GetComponent<Text>().text = "MAX";
                }
            }
        }
    }
    public void btnChick_close()
    {
        ui_chick.SetActive(false);
    }

    /// <summary>
    /// The cost is pet_data[index][level], so at level 0 it is the unlock price and the open sound
    /// plays. There is no cap here; refrushChick disabling btn_open at MAX_PET_LV is what stops it.
    /// </summary>
    public void btnChick_up(int index)
    {
        if (pet_lv[index] == 1)
        {
            Debug.Log("222");
        }

        var need_gold = pet_data[index][pet_lv[index]];
        if (game_gold >= need_gold)
        {
            game_gold -= need_gold;
            PlayerPrefs.SetInt("game_gold", game_gold);
            if (pet_lv[index] == 0)
            {
                if (is_sound == 1)
                {
                    as_open.Play();
                }
            }
            pet_lv[index]++;
            PlayerPrefs.SetInt("pet_lv" + index, pet_lv[index]);
            initChick();
        }
        else
        {
            makeTS();
        }
    }
    public void btnStart()
    {
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Spends game_data[3][level - 1], truncated to int, and adds one level; if gold is short, it
    /// opens ui_ts instead.
    /// </summary>
    public void btnUp(int index)
    {
        int need_gold = (int)game_data[3][game_chick_lv[index] - 1];

        if (game_gold >= need_gold)
        {
            game_gold -= need_gold;
            PlayerPrefs.SetInt("game_gold", game_gold);
            game_chick_lv[index]++;
            PlayerPrefs.SetInt("game_chick_lv" + index, game_chick_lv[index]);
            refrushUI();
        }
        else
        {
            makeTS();
        }
    }

    public void refrushSet()
    {
        if (is_sound == 1)
        {
            ui_set.transform.Find("btn_off").gameObject.SetActive(false);
            ui_set.transform.Find("btn_on").gameObject.SetActive(true);
        }
        else
        {
            ui_set.transform.Find("btn_off").gameObject.SetActive(true);
            ui_set.transform.Find("btn_on").gameObject.SetActive(false);
        }
    }

    public void btnSet()
    {
        ui_set.SetActive(true);
    }

    public void btnSet_back()
    {
        ui_set.SetActive(false);
    }
    /// <summary>
    /// 0 turns sound off and 1 turns it on; any other value saves is_sound unchanged.
    /// </summary>
    public void btnSet_press(int index)
    {
        if (index == 0)
        {
            is_sound = 0;
        }

        if (index == 1)
        {
            is_sound = 1;
        }
        PlayerPrefs.SetInt("is_sound", is_sound);

        refrushSet();
    }
    public void btnChick()
    {
        ui_chick.SetActive(true);
        initChick();
    }

    public void btnTS_close()
    {
        ui_ts.SetActive(false);
    }

    public void makeTS()
    {
        ui_ts.SetActive(true);
    }

    /// <summary>
    /// The waits are 10 minutes, 10 hours, 1 day and 2 days. Remaining time is the wait minus the
    /// time elapsed since free_sys_time, clamped at 0, so pet 0 after 200 s gets 600 - 200 = 400.
    /// Unlocked pets are left alone.
    /// </summary>
    private void refreshFreeTime()
    {
        int[] free_wait_time = { 60 * 10, 60 * 10 * 60, 60 * 60 * 24, 60 * 60 * 24 * 2 };

        for (int i = 0; i < 4; i++)
        {
            if (pet_lv[i] == 0)
            {
                free_need_time[i] = free_wait_time[i] + (int)(free_sys_time - getSysTime());
                if (free_need_time[i] <= 0)
                {
                    free_need_time[i] = 0;
                }
            }
        }
    }

    /// <summary>
    /// DateTime ticks are 100 ns, so dividing the difference by 10,000,000 gives whole seconds
    /// since 1970-01-01 on the local clock. Changing the device clock therefore shifts the free
    /// timers.
    /// </summary>
    private long getSysTime()
    {
        return (System.DateTime.Now.Ticks - System.DateTime.Parse("1970-01-01").Ticks) / 10000000;
    }

    /// <summary>
    /// Fetches game_data.csv, then pet_data.csv, from the xml folder under readCSV's path, yielding
    /// on each request. The header row only counts columns and each row's first field is skipped,
    /// so CSV column i + 1 becomes list i. Start1 runs at the end.
    /// </summary>
    IEnumerator ReadTxt(string pat)
    {
        string tt_file_name = "game_data.csv";

        string tt_file_url = pat + "/xml/" + tt_file_name;

        WWW tt_www = new WWW(tt_file_url);

        yield return tt_www;

        if (tt_www.isDone)
        {
            // Rows must end in CRLF; empty entries are dropped, so a trailing line break adds no
            // row.
            string[] tt_str_rows = tt_www.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int rows = tt_str_rows.Length;
            string[] tt_keys = tt_str_rows[0].Split(',');
            int columns = tt_keys.Length;

            // The lists are static, so clearing them stops a reloaded menu from appending a second
            // copy.
            game_data.Clear();

            for (int i = 0; i < columns - 1; i++)
            {
                List<float> column = new List<float>();
                for (int j = 0; j < rows - 1; j++)
                {
                    string[] tt_strs = tt_str_rows[1 + j].Split(',');
                    // The invariant culture keeps the decimal point readable on every device
                    // locale.
                    column.Add(float.Parse(tt_strs[1 + i], System.Globalization.CultureInfo.InvariantCulture));
                }
                game_data.Add(column);
            }

            Debug.Log(game_data[0][game_chick_lv[1] - 1]);
            Debug.Log(game_data[1][game_chick_lv[0] - 1]);
            Debug.Log(game_data[2][game_chick_lv[2] - 1]);
        }

        string tt_file_name1 = "pet_data.csv";

        string tt_file_url1 = pat + "/xml/" + tt_file_name1;

        WWW tt_www1 = new WWW(tt_file_url1);

        yield return tt_www1;

        if (tt_www1.isDone)
        {
            string[] tt_str_rows = tt_www1.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int rows = tt_str_rows.Length;
            string[] tt_keys = tt_str_rows[0].Split(',');
            int columns = tt_keys.Length;

            pet_data.Clear();

            for (int i = 0; i < columns - 1; i++)
            {
                List<int> column = new List<int>();
                for (int j = 0; j < rows - 1; j++)
                {
                    string[] tt_strs = tt_str_rows[1 + j].Split(',');
                    column.Add(int.Parse(tt_strs[1 + i]));
                }
                pet_data.Add(column);
            }

            Debug.Log(pet_data[0][2]);
            Debug.Log(pet_data[1][2]);
        }

        Start1();
    }

    /// <summary>
    /// The editor and desktop read StreamingAssets under dataPath, iOS uses Raw, and Android needs
    /// a jar:file URL into the package's assets folder.
    /// </summary>
    private void readCSV()
    {
        string tt_pat = "file://" + Application.dataPath + "/StreamingAssets";
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            tt_pat = "file://" + Application.dataPath + "/Raw";
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            tt_pat = "jar:file://" + Application.dataPath + "!/assets";
        }

        StartCoroutine(ReadTxt(tt_pat));
    }

    /// <summary>
    /// Returns the lines of path + "//" + str, or null after printing the exception when the file
    /// can't be opened.
    /// </summary>
    private ArrayList LoadFile(string path, string str)//读取文本函数      
    {
        StreamReader sr = null;
        try
        {
            sr = File.OpenText(path + "//" + str);
        }
        catch (Exception e)
        {   //路径与名称未找到文件则直接返回空
            print(e.ToString());
            return null;
        }
        string line;
        ArrayList arrlist = new ArrayList();
        while ((line = sr.ReadLine()) != null)
        {
            //一行一行的读取
            //将每一行的内容存入到list中
            arrlist.Add(line);
        }
        sr.Close(); //关闭
        sr.Dispose();//释放
        return arrlist;
    }
}
