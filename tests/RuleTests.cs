/*
 * Checks the rules the jobs rest on: how the CSV tables load, how hero and pet prices come from
 * level rows and stop at max, how box hp scales, how hits, shit, bounces and power-ups act, and
 * how the end of a round branches. Several tests freeze the round with Game.game_end = 1 and place
 * prefabs by hand with Spawn, so that each effect can be measured on its own.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and branches the jobs rest on.</summary>
public class RuleTests : Play
{
    [Fact]
    public void Tables_load_without_header_and_labels_one_list_a_column()
    {
        // Clearing the statics makes the menu load the tables anew rather than keep an earlier
        // test's lists.
        Menu.game_data.Clear();
        Menu.pet_data.Clear();
        Start();

        // game_data holds four columns of 20 rows and pet_data four columns of 21, with the header
        // line skipped.
        Assert.All(Menu.game_data, column => Assert.Equal(20, column.Count));
        Assert.Equal(new float[] { 10, 50, 3, 100 }, Menu.game_data.Select(column => column[0]));
        Assert.Equal(new float[] { 200, 12, 22, 2000 }, Menu.game_data.Select(column => column[19]));
        Assert.All(Menu.pet_data, column => Assert.Equal(21, column.Count));
        Assert.Equal(new[] { 500, 1000, 1500, 2000 }, Menu.pet_data.Select(column => column[0]));
        Assert.Equal(new[] { 2000, 3000, 4000, 5000 }, Menu.pet_data.Select(column => column[20]));

        // Saved with a final line break, and read where the comma is the decimal separator.
        string file = Path.Combine(Application.dataPath, "StreamingAssets", "xml", "game_data.csv");
        string shipped = File.ReadAllText(file);
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // The file is changed to hold 3.5 and a final line break; the blank last line must not
            // add a row, and 3.5 must still parse under a comma-decimal culture.
            File.WriteAllText(file, shipped.Replace("\r\n1,10,50,3,", "\r\n1,10,50,3.5,") + "\r\n");
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Start();
            Assert.All(Menu.game_data, column => Assert.Equal(20, column.Count));
            Assert.Equal(3.5f, Menu.game_data[2][0]);
        }
        finally
        {
            // The shipped table and the culture are put back even if an assertion fails, so later
            // tests read the original data.
            File.WriteAllText(file, shipped);
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Hero_price_is_the_levels_row_and_stops_at_max()
    {
        // Level 19 of hero 2 is priced 1900, and paying it reaches the top level of 20.
        Start(("game_gold", 5000), ("game_chick_lv2", 19));
        Assert.Equal("1900", TextOf("btn_up2/txt_gold"));

        Run("click btn_up2");
        Assert.Equal(3100, Menu.game_gold);
        Assert.Equal(20, PlayerPrefs.GetInt("game_chick_lv2", 0));
        // At max the price reads MAX, the gold icon hides, and the button no longer responds.
        Assert.Equal("MAX", TextOf("btn_up2/txt_gold"));
        Assert.False(Shown("btn_up2/img"));
        Assert.Contains("not interactable", Run("click btn_up2"));
    }

    [Fact]
    public void Pet_upgrade_costs_its_levels_row_silently_and_stops_at_max()
    {
        // Pet 1 at level 19 costs 2850 for its last upgrade; pet 2 is already at 20.
        Start(("game_gold", 3000), ("pet_lv1", 19), ("pet_lv2", 20));
        Run("click btn_chick", "show");
        Assert.Equal("2850", TextOf("sp_chick1/txt_gold"));
        Assert.Equal("Lv.19 => Lv.20", TextOf("sp_chick1/txt_lv"));

        Run("click sp_chick1/btn_open");
        Assert.Equal(150, Menu.game_gold);
        // An upgrade plays no sound, unlike an unlock.
        Assert.DoesNotContain("sounds", Run("show"));
        Assert.Equal("MAX", TextOf("sp_chick1/txt_lv"));
        Assert.False(Find("sp_chick1/txt_gold").activeSelf);
        Assert.Contains("not interactable", Run("click sp_chick2/btn_open"));
    }

    [Fact]
    public void Box_hp_is_type_times_hit_times_one_more_for_each_ten_boxes_shown()
    {
        // Hero 1 at level 2 hits for 20, the base of each box's hp factor.
        Start(("game_chick_lv1", 2));
        Run("click btn_start");

        for (int shown = 0; shown < 21; shown++)
        {
            Game.share().addBox();
            var box = Children("sp_layer", "box").Last();
            // The factor grows by one hit for every ten boxes shown: boxes 0 to 9 use 20, 10 to 19
            // use 40, and box 20 uses 60.
            int factor = 20 * (1 + shown / 10);
            int type = box.GetComponent<Box>().box_hp / factor;
            Assert.Equal(type * factor, box.GetComponent<Box>().box_hp);
            Assert.InRange(type, 4, 8);
            // Type 8 uses the enemy_box2 prefab, type 7 enemy_box1, and types 4 to 6 enemy_box0.
            Assert.Equal(type == 8 ? "enemy_box2" : type == 7 ? "enemy_box1" : "enemy_box0", box.name);
        }
        // With the fixed seed, 21 boxes include at least one of the strongest type.
        Assert.Contains(Children("sp_layer", "box"), box => box.name == "enemy_box2");
    }

    [Fact]
    public void Hits_take_their_damage_which_shit_doubles()
    {
        Start(("game_chick_lv1", 3), ("pet_lv0", 4));
        Run("click btn_start");
        // The round stands still; the physics goes on.
        Game.game_end = 1;
        // All the prefabs are spawned at the same point so each one hits the box on the next
        // frame.
        var box = Spawn("Pre/enemy_box0", "sp_layer", 0, 300).GetComponent<Box>();
        box.initBox(1000);

        Spawn("Pre/egg_ball", "sp_layer", 0, 300);
        Spawn("Pre/egg_ball_small", "sp_layer", 0, 300);
        Host.Frame();
        // A hero egg at hit level 3 takes 30, and a pet 0 egg at level 4 takes 4; the damage also
        // becomes score.
        Assert.Equal(1000 - 30 - 4, box.box_hp);
        Assert.Equal(34, Game.share().get_score);

        var shit = Spawn("Pre/sp_shit", "sp_layer", 0, 300);
        Host.Frame();
        // Shit marks the box and is used up on contact.
        Assert.True(box.img_shit.activeSelf);
        Assert.DoesNotContain(shit, Children("sp_layer"));
        Spawn("Pre/egg_ball", "sp_layer", 0, 300);
        Spawn("Pre/egg_ball_small", "sp_layer", 0, 300);
        Host.Frame();
        // A marked box takes double: 60 and 8 off the 966 left.
        Assert.Equal(966 - 60 - 8, box.box_hp);
    }

    [Fact]
    public void Eggs_bounce_off_the_walls_and_die_after_more_than_ten_bounces()
    {
        Start();
        Run("click btn_start");
        Game.game_end = 1;
        var egg = Spawn("Pre/egg_ball", "sp_layer", 0, 0);
        var body = egg.GetComponent<Rigidbody2D>();
        body.AddForce(new Vector2(300, 200));

        int bounces = 0;
        var last = body.velocity;
        Assert.True(Until(() =>
        {
            // A bounce shows as a velocity component flipping sign.
            bounces += (body.velocity.x == -last.x ? 1 : 0) + (body.velocity.y == -last.y ? 1 : 0);
            last = body.velocity;
            return egg.transform.parent == null;
        }, 20));
        // The egg is removed after its eleventh bounce, and each bounce plays the hit sound.
        Assert.Equal(11, bounces);
        Assert.Contains("as_hit x11", Run("show"));
    }

    [Fact]
    public void Each_power_up_takes_effect_on_pickup_and_ends()
    {
        Start();
        Run("click btn_start");
        var game = Game.share();
        var role = game.sp_role.GetComponent<Role>();

        // The egg power-up destroys a box it touches, here one 150 away, and scores its full 1000
        // hp.
        var touched = Spawn("Pre/enemy_box0", "sp_layer", 150, 0);
        touched.GetComponent<Box>().initBox(1000);
        Spawn("Pre/item_egg", "item_layer", 0, 0);
        Run("wait 0.1");
        Assert.True(game.can_efx_egg);
        Assert.DoesNotContain(touched, Children("sp_layer"));
        Assert.Equal(1000, game.get_score);
        // The egg effect is over within a second more.
        Run("wait 1");
        Assert.False(game.can_efx_egg);
        Assert.Empty(Children("item_layer"));

        var pushed = Spawn("Pre/enemy_box0", "sp_layer", 0, 200);
        pushed.GetComponent<Box>().initBox(1000);
        Spawn("Pre/item_pi", "item_layer", 0, 0);
        Run("wait 0.1");
        Assert.True(game.can_push);
        // The push power-up moves a box above it upward, past its start at y 200.
        Assert.True(pushed.transform.localPosition.y > 210);

        Spawn("Pre/item_fire", "item_layer", 0, 0);
        Spawn("Pre/item_flash", "item_layer", 0, 0);
        int eggs = Children("sp_layer", "egg").Length;
        Run("wait 0.5");
        // Fire and flash together add three eggs in half a second.
        Assert.Equal(eggs + 3, Children("sp_layer", "egg").Length);
        Assert.True(role.efx_fire.activeSelf && role.efx_flash.activeSelf);
        // Flash ends within 3.5 s of pickup, and fire within 5.5 s.
        Run("wait 3");
        Assert.False(role.efx_flash.activeSelf);
        Run("wait 2");
        Assert.False(role.efx_fire.activeSelf);
    }

    [Fact]
    public void Closing_the_relive_offer_opens_the_end_screen_a_second_later()
    {
        Start();
        Run("click btn_start");
        Die();

        Run("click btn_close");
        // Closing swaps in the end image and hides the continue button.
        Assert.Equal("img_end7", Find("ui_relive/img").GetComponent<Image>().sprite.name);
        Assert.False(Shown("btn_continue"));
        // The end screen opens only after a full second, with time running again.
        Run("wait 0.9");
        Assert.False(Shown("ui_end"));
        Run("wait 0.1");
        Assert.True(Shown("ui_end"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Score_of_100_gets_no_offer_and_other_game_overs_no_interstitial()
    {
        Start(("chaping_count", 3), ("best_score", 500));
        int interstitials = InterstitialAd.shown_count;
        Run("click btn_start");

        // A score of exactly 100 gets no video offer, which is shown only above 100.
        Game.share().gameGetScore(100);
        Game.share().dealEnd();
        Assert.True(Shown("ui_end"));
        Assert.False(Shown("btn_bs") || Shown("txt_bs") || Shown("img_bs"));
        // A lower score leaves the best of 500 in place.
        Assert.Equal("500", TextOf("txt_best"));
        // The count goes from 3 to 4 without an interstitial, which comes only on the third game
        // over.
        Assert.Equal(interstitials, InterstitialAd.shown_count);
        Assert.Equal(4, PlayerPrefs.GetInt("chaping_count", 0));
    }
}
