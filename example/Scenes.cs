// The engine's part: the Menu and Game scenes and the prefabs under Pre/, built in code with the
// objects, child names, tags, colliders and wired fields that the scripts look up (Unity's scene
// and prefab files are not written). Sizes and positions are in canvas units.
using System;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Register must run before the first LoadScene or Resources.Load, since both look names up in the
/// registers filled here; a name that was never registered throws a KeyNotFoundException when it is
/// loaded.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Game", BuildGame);
        for (int i = 0; i < 3; i++)
        {
            // The name is declared inside the loop, so each builder captures its own, from
            // enemy_box0 to enemy_box2. A builder that captured i would see its final value, 3.
            string name = "enemy_box" + i;
            // The builder runs again on each Instantiate, so every copy is built fresh as a root
            // object, then placed and woken by Instantiate.
            Resources.Register("Pre/" + name, () => BuildBox(name));
        }
        // A size of 0 leaves box_dead without a collider, so it takes part in no trigger checks.
        Resources.Register("Pre/box_dead", () => Armature<Efx>("box_dead", 0).gameObject);
        Resources.Register("Pre/sp_gold", () => Make("sp_gold", null).AddComponent<SpGold>().gameObject);
        foreach (var name in new[] { "item_egg", "item_fire", "item_flash", "item_pi" })
        {
            // Each item is tagged with its own name, such as item_egg, and gets an 80 by 80
            // collider.
            Resources.Register("Pre/" + name, () => Collide(Make(name, null, 0, 0, name), 80));
        }
        Resources.Register("Pre/egg_ball", () => BuildEgg("egg_ball", "egg"));
        Resources.Register("Pre/egg_ball_small", () => BuildEgg("egg_ball_small", "egg_small"));
        Resources.Register("Pre/sp_shit", () => Collide(Make("sp_shit", null, 0, 0, "shit"), 40));
        Resources.Register("Pre/efx_egg", () => Armature<EfxEgg>("efx_egg", 400).gameObject);
        Resources.Register("Pre/efx_push", () => Armature<EfxPush>("efx_push", 600).gameObject);
    }

    /// <summary>
    /// The local position is set first and SetParent keeps it, so x and y are in the parent's
    /// units; a null parent leaves the object a root.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.localPosition = new Vector3(x, y, 0);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component, new()
    {
        return Make(name, parent, x, y).AddComponent<T>();
    }

    static GameObject Collide(GameObject go, float width, float height = 0)
    {
        // A height of 0 makes the box square: Collide(go, 80) gives 80 by 80, while the walls pass
        // both sides.
        go.AddComponent<Collider2D>().size = new Vector2(width, height == 0 ? width : height);
        return go;
    }

    static GameObject Button(string name, Transform parent, Action click)
    {
        var go = Make(name, parent);
        go.AddComponent<Button>().onClick = click;
        return go;
    }

    static void Labels(Transform parent, params string[] names)
    {
        foreach (var name in names)
        {
            Add<Text>(name, parent);
        }
    }

    static void BuildMenu()
    {
        var menu = Add<Menu>("Menu", Add<Canvas>("canvas", null).transform);
        var t = menu.transform;
        menu.txt_gold = Add<Text>("txt_gold", t);
        menu.btn_up = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each pass takes its own copy of i, so each button's handler gets its own index; the
            // loop variable is shared, and a closure over it would see 3 when clicked.
            int index = i;
            menu.btn_up[i] = Button("btn_up" + i, t, () => menu.btnUp(index));
            Labels(menu.btn_up[i].transform, "txt", "txt_gold");
            Add<Image>("img", menu.btn_up[i].transform);
        }
        Button("btn_start", t, menu.btnStart);
        Button("btn_set", t, menu.btnSet);
        Button("btn_chick", t, menu.btnChick);
        menu.sp_pet = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            menu.sp_pet[i] = Add<Image>("sp_pet" + i, t).gameObject;
            Labels(menu.sp_pet[i].transform, "txt");
            Add<Image>("img", menu.sp_pet[i].transform);
        }
        menu.as_open = Add<AudioSource>("as_open", t);
        menu.ui_ts = Make("ui_ts", t);
        Button("btn_ts_close", menu.ui_ts.transform, menu.btnTS_close);
        menu.ui_set = Make("ui_set", t);
        Button("btn_off", menu.ui_set.transform, () => menu.btnSet_press(1));
        Button("btn_on", menu.ui_set.transform, () => menu.btnSet_press(0));
        Button("btn_set_back", menu.ui_set.transform, menu.btnSet_back);
        menu.ui_chick = Make("ui_chick", t);
        menu.sp_chick = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // As in the button loop, index keeps each btn_open bound to its own chick.
            int index = i;
            var chick = (menu.sp_chick[i] = Make("sp_chick" + i, menu.ui_chick.transform)).transform;
            Add<UnityArmatureComponent>("pet", chick);
            Add<Image>("img_sp", chick);
            Labels(chick, "txt_gold");
            Add<Image>("img0", chick);
            Add<Image>("img1", chick);
            Labels(chick, "txt_time", "txt_lv");
            Button("btn_open", chick, () => menu.btnChick_up(index));
        }
        Button("btn_chick_close", menu.ui_chick.transform, menu.btnChick_close);
    }

    static void BuildGame()
    {
        var canvas = Add<Canvas>("main_canvas", null);
        var c = canvas.transform;
        // A Unity canvas scales its children to about 0.01 world units a canvas unit.
        c.localScale = new Vector3(0.01f, 0.01f, 1);
        // Program.Pointer finds this object through Host.Active<Press>, so it must stay active for
        // press, move and release to reach the play area.
        Add<Press>("play_area", c);
        // Each wall's inner edge lies on the play area's border: b_u at y 618 with height 100
        // spans 568 to 668, and b_l at x -370 with width 100 spans -420 to -320, matching
        // HALF_HEIGHT 568 and HALF_WIDTH 320.
        Collide(Make("b_u", c, 0, 618, "b_u"), 840, 100);
        Collide(Make("b_d", c, 0, -618, "b_d"), 840, 100);
        Collide(Make("b_l", c, -370, 0, "b_l"), 100, 1336);
        Collide(Make("b_r", c, 370, 0, "b_r"), 100, 1336);
        var game = Add<Game>("Game", c);
        // The fields can be wired as the objects are built because Host.LoadScene wakes the roots
        // only after this builder returns, so every field is set before any Awake.
        game.main_canvas = canvas;
        game.pos = new GameObject[27];
        for (int i = 0; i < 27; i++)
        {
            // Spawn points on a ring just outside the walls.
            double a = i * 2 * Math.PI / 27;
            // For example, i = 0 gives (0, 640), 72 above b_u's inner edge, and i = 7 gives about
            // (379, -37), 59 past b_r's inner edge at 320.
            game.pos[i] = Make("pos", c, (float)(380 * Math.Sin(a)), (float)(640 * Math.Cos(a)));
        }
        game.sp_layer = Make("sp_layer", c);
        game.item_layer = Make("item_layer", c);
        var pets = Add<PetLayer>("pet_layer", c);
        game.pet_layer = pets.gameObject;
        var p = pets.transform;
        pets.sp_pet = new[] { Add<SpPet0>("sp_pet0", p, 0, 100).gameObject, Add<SpPet1>("sp_pet1", p, 100, 0).gameObject, Add<SpPet2>("sp_pet2", p, 0, -100).gameObject, Add<SpPet3>("sp_pet3", p, -100, 0).gameObject };
        var pet1 = pets.sp_pet[1].GetComponent<SpPet1>();
        // The flash child carries no script, so its overlaps are told only to the other object's
        // scripts, which see this collider's tag; it sits under pet1 and so moves with it.
        pet1.flash = Collide(Make("flash", pet1.transform, 0, 0, "flah_small"), 300);
        var pet2 = pets.sp_pet[2].GetComponent<SpPet2>();
        pet2.push = Collide(Make("push", pet2.transform, 0, 0, "push_small"), 300).AddComponent<UnityArmatureComponent>();
        var role = Add<Role>("sp_role", c);
        // The tag is set after Collide because Make gave sp_role the Untagged default.
        game.sp_role = Collide(role.gameObject, 100);
        game.sp_role.tag = "role";
        role.img_dead = Make("img_dead", role.transform);
        role.efx_fire = Make("efx_fire", role.transform);
        role.efx_flash = Collide(Make("efx_flash", role.transform, 0, 0, "flash"), 400);
        game.ui_layer = Make("ui_layer", c);
        game.txt_gold = Add<Text>("txt_gold", c);
        game.txt_score = Add<Text>("txt_score", c);
        foreach (var name in new[] { "as_hit", "as_box_dead", "as_chick", "as_role_dead", "as_flash", "as_egg", "as_eat", "as_push" })
        {
            // Each name must match a public field of Game, or GetField gives null and SetValue
            // throws. The AudioSource's object takes the same name, so Host.sounds lists each
            // sound by it.
            typeof(Game).GetField(name).SetValue(game, Add<AudioSource>(name, c));
        }
        game.ui_relive = Make("ui_relive", c);
        Add<Image>("img", game.ui_relive.transform);
        Button("btn_continue", game.ui_relive.transform, game.btnRelive_continue);
        Button("btn_close", game.ui_relive.transform, game.btnRelive_close);
        game.ui_end = Make("ui_end", c);
        Labels(game.ui_end.transform, "txt_score", "txt_best", "txt_bs");
        Button("btn_bs", game.ui_end.transform, game.btnEnd_bs);
        Add<Image>("img_bs", game.ui_end.transform);
        Button("btn_back", game.ui_end.transform, game.btnEnd_back);
    }

    static GameObject BuildBox(string name)
    {
        // Host.Physics moves this object by the Rigidbody2D's velocity each fixed step, and its
        // 100 by 100 collider tagged box takes part in trigger checks.
        var go = Collide(Make(name, null, 0, 0, "box"), 100);
        var box = go.AddComponent<Box>();
        box.txt_hp = Add<Text>("txt_hp", go.transform);
        box.box_rb = go.AddComponent<Rigidbody2D>();
        box.img_shit = Make("img_shit", go.transform);
        return go;
    }

    static GameObject BuildEgg(string name, string tag)
    {
        var go = Collide(Make(name, null, 0, 0, tag), 30);
        go.AddComponent<EggBall>().rb = go.AddComponent<Rigidbody2D>();
        return go;
    }

    /// <summary>An effect: its script with sp_efx, and a collider tagged with its name when size is not 0.</summary>
    static T Armature<T>(string name, float size) where T : Component, new()
    {
        var go = Make(name, null, 0, 0, name);
        if (size > 0)
        {
            Collide(go, size);
        }
        var efx = go.AddComponent<T>();
        // T must have a public field named sp_efx that takes a UnityArmatureComponent, or this
        // call throws.
        typeof(T).GetField("sp_efx").SetValue(efx, go.AddComponent<UnityArmatureComponent>());
        return efx;
    }
}
