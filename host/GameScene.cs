// The game scene, built in code as the Unity scene would hold it, with the values a designer sets.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the components Status reports on; every field is null until Build sets it while wiring the
/// scene.
/// </summary>
public class GameScene
{
    public GameManager manager;
    public PlayerState crab;
    public Rigidbody crabBody;
    public OctopusBehavior octopus;
    public ItemSpawner spawner;
    public Image bar;
    public TextMeshProUGUI sizeCounter;
    public SpriteRenderer hint;
    /// <summary>
    /// Build fills this in the order title, end, win, endless, and hands them to the GameManager's
    /// message fields in that same order.
    /// </summary>
    public GameObject[] messages;

    public static GameScene Build()
    {
        // Objects added with no parent stay inactive until scene.Load, so every field set below is
        // in place before any script wakes.
        var scene = new SceneBuilder();
        var game = new GameScene();
        // PadInput comes first: its Start builds the sticks that the other Starts read.
        Program.Pad(scene);
        // The sound strings set below, such as "Crab/Shell", pair this group name with these clip
        // names.
        Program.Loader(scene, "Crab", "Shell", "Trash", "Nope", "Grow", "Dead", "Drop", "Win");

        var camera = scene.Add("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, -8);
        // From (0, 10, -8) toward the origin the view direction is (0, -10, 8), about 51 degrees
        // below the horizon, so the camera looks down from the -z side.
        camera.transform.LookAt(Vector3.zero, Vector3.up);

        var canvas = scene.Add("Canvas").transform;
        var barObject = scene.Add("Growth Bar", canvas);
        game.bar = barObject.AddComponent<Image>();
        // Status reads fill and colour from the Image, while GameManager is given the ProgressBar
        // on the same object.
        var growthBar = barObject.AddComponent<ProgressBar>();
        game.sizeCounter = scene.Add("Size Counter", canvas).AddComponent<TextMeshProUGUI>();
        // ToArray runs the Select once; left lazy, each enumeration would call scene.Add again and
        // create fresh message objects.
        game.messages = new[] { "Title", "End Message", "Win Message", "Endless Message" }.Select(n => scene.Add(n, canvas)).ToArray();
        // Only the endless message starts hidden; the other three begin active, and Status lists
        // any whose own active flag is set.
        game.messages[3].SetActive(false);

        var crab = scene.Add("Crab");
        game.crabBody = crab.AddComponent<Rigidbody>();
        crab.AddComponent<SphereCollider>().radius = 0.5f;
        var shell = scene.Add("Shell", crab.transform);
        var hintObject = scene.Add("Hint", crab.transform);
        hintObject.transform.localPosition = new Vector3(0, 1.5f, 0);
        game.hint = hintObject.AddComponent<SpriteRenderer>();
        var hints = hintObject.AddComponent<HintDisplay>();
        // Enum.GetNames returns names in order of value, so hints holds one sprite per HintState,
        // named after it, and Status prints the shown sprite's name.
        hints.hints = Enum.GetNames(typeof(HintDisplay.HintState)).Select(n => new Sprite { name = n }).ToArray();
        game.crab = crab.AddComponent<PlayerState>();
        game.crab.shell = shell;
        game.crab.shellStates = Enumerable.Range(0, 4).Select(i => scene.Add("Shell Model " + i, shell.transform)).ToArray();
        game.crab.collectEffect = scene.Add("Collect Effect", crab.transform);
        game.crab.growthEffect = scene.Add("Growth Effect", crab.transform);
        game.crab.collectEffect.SetActive(false);
        game.crab.growthEffect.SetActive(false);
        game.crab.hints = hints;
        game.crab.shellSound = "Crab/Shell";
        game.crab.trashSound = "Crab/Trash";
        game.crab.nopeSound = "Crab/Nope";
        game.crab.growSound = "Crab/Grow";
        game.crab.deadSound = "Crab/Dead";

        var octopus = scene.Add("Octopus");
        octopus.tag = "Enemy";
        octopus.transform.position = new Vector3(10, 0, 0);
        octopus.AddComponent<Rigidbody>();
        var trigger = octopus.AddComponent<SphereCollider>();
        trigger.radius = 1;
        trigger.isTrigger = true;
        var model = scene.Add("Octopus Model", octopus.transform);
        model.transform.localPosition = new Vector3(0, 3, 0);
        game.octopus = octopus.AddComponent<OctopusBehavior>();
        game.octopus.octopus = model;

        game.spawner = scene.Add("Item Spawner").AddComponent<ItemSpawner>();
        game.spawner.xRadius = game.spawner.zRadius = 3;
        game.spawner.minSpawnInterval = 1;
        game.spawner.maxSpawnInterval = 3;
        // Shells take model indexes 0 and 1 and trash 2 and 3; these templates are never added to
        // the SceneBuilder.
        game.spawner.shellPrefabs = new[] { Prefab("Shell A", 0), Prefab("Shell B", 1) };
        game.spawner.trashPrefabs = new[] { Prefab("Trash A", 2), Prefab("Trash B", 3) };
        game.spawner.dropSound = "Crab/Drop";

        var managerObject = scene.Add("Game Manager");
        game.manager = managerObject.AddComponent<GameManager>();
        // PlayerController sits on the manager object and reaches the crab only through player and
        // playerRB.
        var controller = managerObject.AddComponent<PlayerController>();
        controller.player = crab;
        controller.playerRB = game.crabBody;
        controller.maxMoveSpeed = 4;
        game.manager.growthBar = growthBar;
        game.manager.sizeCounter = game.sizeCounter;
        game.manager.neutralProgressColor = new Color(0, 1, 0);
        game.manager.warningProgressColor = new Color(1, 1, 0);
        game.manager.dangerProgressColor = new Color(1, 0, 0);
        game.manager.startTitle = game.messages[0];
        game.manager.endMessage = game.messages[1];
        game.manager.winMessage = game.messages[2];
        game.manager.endlessMessage = game.messages[3];
        game.manager.player = game.crab;
        game.manager.octopus = game.octopus;
        game.manager.winSound = "Crab/Win";

        // Activates the roots in the order they were added; Start then runs on the first
        // Engine.Step, which starts only behaviours that have woken.
        scene.Load();
        // As the editor draws the gizmo of the selected spawner.
        game.spawner.gameObject.SendMessage("OnDrawGizmosSelected");
        return game;
    }

    /// <summary>An item asset: never in the scene itself, only cloned by the spawner.</summary>
    static GameObject Prefab(string name, int modelIndex)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<CollectibleItem>().modelIndex = modelIndex;
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<SphereCollider>();
        prefab.AddComponent<MeshRenderer>();
        return prefab;
    }

    public string Status()
    {
        // DefaultIfEmpty makes the list read "nothing" when no message is active.
        var shows = messages.Where(m => m.activeSelf).Select(m => m.name).DefaultIfEmpty("nothing");
        // activeInHierarchy also counts the Canvas, so the bar reads hidden if either it or its
        // parent is off.
        var barText = bar.gameObject.activeInHierarchy ? $"bar {bar.fillAmount:0.00} {bar.color}" : "bar hidden";
        // With no sprite set, the name prints empty.
        var hintText = hint.enabled ? $"hint {hint.sprite?.name} alpha {hint.color.a:0.00}" : "no hint";
        // FindObjectsOfType skips inactive objects, so the item templates are left out; clone
        // names such as "Shell A(Clone)" print as "Shell A".
        var items = UnityEngine.Object.FindObjectsOfType<CollectibleItem>().Select(i => $"{i.gameObject.name.Replace("(Clone)", "")} size {i.Size} at {i.transform.position}");
        return $"t {Time.time:0.00} | {string.Join(", ", shows)} | {barText} | size {sizeCounter.text} | {hintText}"
            + $" | crab {crab.transform.position} {(crab.IsShelled ? "shelled" : "exposed")} speed x{crab.SpeedModifier:0.00}"
            + $" | octopus {octopus.transform.position} | items: {string.Join("; ", items.DefaultIfEmpty("none"))}";
    }
}
