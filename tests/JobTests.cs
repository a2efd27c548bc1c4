/*
 * Plays each job of the example end to end through Play's helpers, starting the menu on chosen
 * saved progress, sending scripted clicks, drags and waits, then checking texts, shown objects,
 * PlayerPrefs and Menu's or Game's statics. The tests move from the menu and its shops, through a
 * round's spawning, steering, firing, hitting and pets, to death, revival and the end screen with
 * its rewarded video and interstitial count.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of design.md, in its order.</summary>
public class JobTests : Play
{
    [Fact]
    public void Menu_starts_on_saved_progress_and_the_tables()
    {
        // A saved sound flag of 0 is what leaves btn_off shown and btn_on hidden.
        Start(("game_gold", 250), ("game_chick_lv0", 3), ("is_sound", 0));

        Assert.Equal("250", TextOf("Menu/txt_gold"));
        // Hero 0 at saved level 3 is priced 300, while hero 1, never saved, starts at level 1 and
        // is priced 100.
        Assert.Equal("3", TextOf("btn_up0/txt"));
        Assert.Equal("300", TextOf("btn_up0/txt_gold"));
        Assert.Equal("100", TextOf("btn_up1/txt_gold"));
        Assert.True(Find("btn_off").activeSelf);
        Assert.False(Find("btn_on").activeSelf);
        Assert.False(Shown("ui_ts") || Shown("ui_set") || Shown("ui_chick"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Hero_upgrade_pays_saves_and_tips_when_short()
    {
        // 150 gold covers the level 1 price of 100 but not the level 2 price of 200, so the second
        // click must fail.
        Start(("game_gold", 150));

        Run("click btn_up0");
        Assert.Equal(50, Menu.game_gold);
        Assert.Equal(2, PlayerPrefs.GetInt("game_chick_lv0", 0));
        Assert.Equal("2", TextOf("btn_up0/txt"));
        Assert.Equal("200", TextOf("btn_up0/txt_gold"));

        // Too little gold opens the tip panel and leaves the level unchanged.
        Run("click btn_up0");
        Assert.True(Shown("ui_ts"));
        Assert.Equal(2, Menu.game_chick_lv[0]);
        Run("click btn_ts_close");
        Assert.False(Shown("ui_ts"));
    }

    [Fact]
    public void Pet_shop_unlocks_then_upgrades()
    {
        // 650 gold pays the 500 unlock and the first upgrade of 100, leaving 50 for the next.
        Start(("game_gold", 650));
        Run("click btn_chick");
        Assert.Equal("500", TextOf("sp_chick0/txt_gold"));

        // The first "show" clears the sound log, so the second one reports only what the unlock
        // played.
        Run("show", "click sp_chick0/btn_open");
        Assert.Equal(1, PlayerPrefs.GetInt("pet_lv0", 0));
        Assert.Equal(150, Menu.game_gold);
        Assert.Contains("sounds: as_open", Run("show"));
        Assert.Equal("Lv.1 => Lv.2", TextOf("sp_chick0/txt_lv"));
        Assert.Equal("100", TextOf("sp_chick0/txt_gold"));

        // The first click pays 100 and reaches level 2; the second finds 50 gold short and opens
        // the tip instead.
        Run("click sp_chick0/btn_open", "click sp_chick0/btn_open");
        Assert.Equal(2, Menu.pet_lv[0]);
        Assert.True(Shown("ui_ts"));
        Run("click btn_ts_close", "click btn_chick_close");
        Assert.False(Shown("ui_chick"));
    }

    [Fact]
    public void Free_pet_counts_down_and_unlocks()
    {
        Start();
        // Shifting the saved timestamp 598 s into the past and restarting the menu makes the free
        // pet's timer read as nearly expired.
        long first = long.Parse(PlayerPrefs.GetString("free_sys_time", "0"));
        PlayerPrefs.SetString("free_sys_time", (first - 598).ToString());
        Program.Start();
        Run("click btn_chick");
        // 598 s of the 600 have gone, or 599 when the clock's second turned meanwhile.
        string left = TextOf("sp_chick0/txt_time");
        Assert.Matches("^00:00:0[12]$", left);
        // The second pet's timer ticks in step with the first, so it shares the last digit.
        Assert.Equal("09:50:0" + left[7], TextOf("sp_chick1/txt_time"));

        Run("wait 1");
        Assert.Equal("00:00:0" + (left[7] - '1'), TextOf("sp_chick0/txt_time"));
        // Two more seconds run the first timer out: pet 0 unlocks for free while pet 1 stays
        // locked.
        Run("wait 2");
        Assert.Equal(1, PlayerPrefs.GetInt("pet_lv0", 0));
        Assert.Equal("Lv.1 => Lv.2", TextOf("sp_chick0/txt_lv"));
        Assert.Equal(0, Menu.pet_lv[1]);
    }

    [Fact]
    public void Sound_setting_is_saved_and_silences()
    {
        Start(("game_gold", 500));
        Run("click btn_set");
        Assert.True(Shown("ui_set"));
        Run("click btn_on", "click btn_set_back");
        Assert.Equal(0, PlayerPrefs.GetInt("is_sound", 1));
        Assert.False(Shown("ui_set"));

        // With sound off, neither the unlock nor ten seconds of play may log any sound.
        Run("show", "click btn_chick", "click sp_chick0/btn_open", "click btn_chick_close", "click btn_start", "wait 10");
        Assert.Equal(1, Menu.pet_lv[0]);
        Assert.DoesNotContain("sounds", Run("show"));

        // Reloading the menu reads the saved flag back, so the off button shows again.
        Program.Start();
        Run("click btn_set");
        Assert.True(Shown("btn_off"));
        Run("click btn_off");
        Assert.Equal(1, Menu.is_sound);
        Assert.True(Shown("btn_on"));
    }

    [Fact]
    public void Round_spawns_boxes_and_power_ups()
    {
        Start();
        Run("click btn_start");
        // No box exists at the start; the first one appears within 0.6 s.
        Assert.Empty(Children("sp_layer"));

        Run("wait 0.6");
        var box = Assert.Single(Children("sp_layer", "box")).GetComponent<Box>();
        // At hero hit level 1 the hit is 10, so box hp is its type, 4 to 8, times 10.
        Assert.Contains(box.box_hp / 10, new[] { 4, 5, 6, 7, 8 });
        // Each box is placed at one of Game's spawn points.
        Assert.Contains(Game.share().pos, p => (p.transform.localPosition - box.transform.localPosition).magnitude < 5);

        // Power-ups come later and at random, so play goes on, reviving if a box gets through,
        // until one appears.
        Assert.True(Reviving(() => Children("item_layer").Any()));
        Assert.StartsWith("item_", Assert.Single(Children("item_layer")).name);
    }

    [Fact]
    public void Dragging_moves_the_hero_by_the_offset_within_bounds()
    {
        Start();
        Run("click btn_start");
        var hero = Game.share().sp_role.transform;

        // The hero moves by the pointer's offset since the press, not to the pointer itself.
        Run("press 0 0", "move 100 50");
        Assert.Equal(new Vector3(100, 50, 0), hero.localPosition);
        // The hero stays put after both moves, so the one that would leave the bounds is not
        // applied.
        Run("move 100 600", "move 100 0");
        Assert.Equal(new Vector3(100, 50, 0), hero.localPosition);

        // A new press restarts the offset from the hero's current spot: (20, 50) plus (300, -20)
        // gives (320, 30).
        Run("press 0 0", "move 300 -20");
        Assert.Equal(new Vector3(320, 30, 0), hero.localPosition);
        // After release, pointer moves no longer steer the hero.
        Run("release", "move 0 0");
        Assert.Equal(new Vector3(320, 30, 0), hero.localPosition);
    }

    [Fact]
    public void Hero_spins_and_fires_eggs()
    {
        Start();
        Run("click btn_start", "wait 1");

        // 52 physics steps of 3 degrees; an egg each 0.5 s.
        Assert.Equal(156, Game.share().sp_role.GetComponent<Role>().role_angle);
        var eggs = Children("sp_layer", "egg");
        Assert.Equal(2, eggs.Length);
        // Every egg leaves at a speed of 6, whatever the firing angle.
        Assert.All(eggs, e => Assert.Equal(6, ((Vector3)e.GetComponent<Rigidbody2D>().velocity).magnitude, 3));
    }

    [Fact]
    public void Eggs_hurt_boxes_which_die_into_score_gold_and_a_coin()
    {
        Start(("game_gold", 40));
        Run("click btn_start");

        // Each hit's score is also added to Menu's gold, as the next assertion checks against the
        // 40 the test started with.
        Assert.True(Until(() => Game.share().get_score > 0, 20));
        Assert.Equal(40 + Game.share().get_score, Menu.game_gold);
        Assert.True(Until(() => Children("sp_layer").Any(c => c.name == "box_dead"), 20));
        var coin = Assert.Single(Children("ui_layer"));
        Assert.Contains("as_box_dead", Run("show"));
        // The coin flown into the UI is removed within a second.
        Assert.True(Until(() => coin.transform.parent == null, 1));
    }

    [Fact]
    public void Picked_up_power_up_takes_effect()
    {
        Start();
        Run("click btn_start");
        Assert.True(Reviving(() => Children("item_layer").Any()));
        var item = Assert.Single(Children("item_layer"));
        var at = item.transform.localPosition;

        // The drag carries the hero from the origin onto the power-up, which picks it up.
        Run("press 0 0", $"move {at.x} {at.y}", "release");
        var game = Game.share();
        var role = game.sp_role.GetComponent<Role>();
        Assert.DoesNotContain(item, Children("item_layer"));
        switch (item.name)
        {
            case "item_egg": Assert.True(game.can_efx_egg); break;
            case "item_fire": Assert.True(role.fire_state && role.efx_fire.activeSelf); break;
            case "item_flash": Assert.True(role.efx_flash.activeSelf); break;
            // Any other power-up, such as item_pi, turns on pushing.
            default: Assert.True(game.can_push); break;
        }
    }

    [Fact]
    public void Pets_follow_spin_and_act()
    {
        // All four pets are unlocked at level 1 so each one's action can be seen.
        Start(("pet_lv0", 1), ("pet_lv1", 1), ("pet_lv2", 1), ("pet_lv3", 1));
        Run("click btn_start");
        Assert.Equal(4, Children("pet_layer").Count(p => p.activeSelf));

        Run("press 0 0", "move 200 0", "release", "wait 2");
        var ring = Find("pet_layer").transform;
        // The pet ring follows the hero to (200, 0) and keeps turning.
        Assert.True((ring.localPosition - new Vector3(200, 0, 0)).magnitude < 1);
        Assert.NotEqual(0, ring.localRotation.eulerAngles.z);
        Assert.Single(Children("sp_layer", "egg_small"));

        Run("wait 1");
        // The pets act one after another: pet 0 drops a small egg by 2 s, pet 1 flashes by 3 s,
        // and pet 2 pushes and drops shit by 4 s.
        Assert.True(Shown("sp_pet1/flash"));
        Run("wait 1");
        Assert.True(Shown("sp_pet2/push") && Game.share().can_push_small);
        Assert.Single(Children("sp_layer", "shit"));
    }

    [Fact]
    public void Death_offers_one_relive_by_rewarded_video()
    {
        Start();
        Run("click btn_start");
        Die();
        Assert.True(Shown("ui_relive"));
        // Time stands still while the relive offer is up.
        Assert.Equal(0, Time.timeScale);
        var boxes = Children("sp_layer", "box");

        Run("click btn_continue");
        Assert.False(Shown("ui_relive") || Shown("img_dead"));
        Assert.Equal(1, Time.timeScale);
        // Taking the video clears every box that was on screen at death.
        Assert.Empty(Children("sp_layer").Intersect(boxes));

        // Only one relive is offered; a second death goes straight to the end screen.
        Die();
        Assert.True(Shown("ui_end"));
        Assert.False(Shown("ui_relive"));
    }

    [Fact]
    public void End_of_round_saves_pays_the_video_and_shows_every_third_interstitial()
    {
        // A saved interstitial count of 2 makes this the third game over, which shows an
        // interstitial.
        Start(("chaping_count", 2), ("best_score", 5));
        int interstitials = InterstitialAd.shown_count;
        Run("click btn_start");
        Die();
        Run("click btn_close", "wait 1");
        int score = Game.share().get_score;
        Assert.True(score > 100);
        Assert.Equal(score, PlayerPrefs.GetInt("best_score", 0));
        Assert.Equal(Menu.game_gold, PlayerPrefs.GetInt("game_gold", 0));
        Assert.Equal(interstitials + 1, InterstitialAd.shown_count);
        Assert.Equal(3, PlayerPrefs.GetInt("chaping_count", 0));

        // The offered reward is the score times 7 or 10. With a score of 150 and a multiplier of
        // 7, txt_bs reads 1050, the video pays 900 on top, and 9 coins fly.
        int multiplier = int.Parse(TextOf("txt_bs")) / score;
        Assert.Contains(multiplier, new[] { 7, 10 });
        int gold = Menu.game_gold;
        Run("click btn_bs");
        Assert.Equal(gold + score * (multiplier - 1), PlayerPrefs.GetInt("game_gold", 0));
        Assert.Equal(score * (multiplier - 1) / 100, Children("ui_end").Count(c => c.name == "sp_gold"));
        Assert.False(Shown("btn_bs"));

        // Going back to the menu shows the gold as it was saved.
        Run("click btn_back");
        Assert.Equal("" + Menu.game_gold, TextOf("Menu/txt_gold"));
    }
}
