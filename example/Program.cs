// The start: the host's part. Builds scene 0 in code with the fields a scene file would set, registers it as
// build index 0 and runs 60 frames a second on command lines read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GoogleVR.HelloVR;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public static class Program {
	/// <summary>
	/// Turned by the point command; the gun's Target object is its child, so the aim turns with it.
	/// </summary>
	public static Transform hand;
	/// <summary>
	/// Kept for State, which reports each enemy and counts the crates not yet destroyed.
	/// </summary>
	public static Enemy[] enemies;
	public static LootBox[] crates;
	/// <summary>
	/// Index of the slot whose highlight is on, or -1 before any hover.
	/// </summary>
	static int hovered = -1;
	const string Commands = "commands: touch X Y N | app | point YAW PITCH | hover I | press I | quality | wait N";

	/// <summary>
	/// Prints the state once, then answers each input line with the new state, or with the command
	/// list when the line is unknown, a number fails to parse or a slot index falls outside 0 to 5.
	/// </summary>
	static void Main() {
		Start();
		Console.WriteLine(State());
		for (string line; (line = Console.ReadLine()) != null;) {
			bool known;
			try {
				known = Run(line);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				known = false;
			}
			Console.WriteLine(known ? State() : Commands);
		}
	}

	/// <summary>
	/// LoadScene only marks scene 0 pending; the first frame builds and wakes it at its end, and
	/// the second runs Start on its behaviours before their first Update, so State finds a ready
	/// scene.
	/// </summary>
	public static void Start() {
		SceneManager.scenes = new List<Action> { BuildScene0 };
		SceneManager.LoadScene(0);
		Frames(2, 0, default);
	}

	/// <summary>
	/// The controller is fed before each frame, so a button held over consecutive frames reads as
	/// down only on the first of them.
	/// </summary>
	static void Frames(int count, GvrControllerButton buttons, Vector2 touch) {
		for (int i = 0; i < count; i++) {
			GvrControllerInput.GetDevice(GvrControllerHand.Dominant).Feed(buttons, touch);
			PlayerLoop.Frame();
		}
	}

	public static bool Run(string line) {
		// Example: "touch 0.5 -0.2 3" splits into four words and selects the case "touch 4"; a
		// blank line gives " 0" and falls to default.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Invariant culture, so a point is the decimal separator whatever the machine's locale.
		float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		int I(int i) => int.Parse(w[i]);
		Player player = Player.Instance;
		switch (w.FirstOrDefault() + " " + w.Length) {
			case "touch 4":
				// Holds the touchpad at (X, Y) for N frames; the empty frame after it releases the
				// pad, so the next touch command starts with a fresh press.
				Frames(I(3), GvrControllerButton.TouchPadButton, new Vector2(F(1), F(2)));
				Frames(1, 0, default);
				break;
			case "app 1":
				// The release frame after it lets a following app command register as a new press.
				Frames(1, GvrControllerButton.App, default);
				Frames(1, 0, default);
				break;
			case "point 3":
				// Pitch is negated because a positive Euler x turns forward downward: "point 0 30"
				// looks 30 degrees up.
				hand.localRotation = Quaternion.Euler(-F(2), F(1), 0);
				break;
			case "hover 2":
				// The event system reaches active slots only.
				if (player.inventorySlotTransforms[I(1)].gameObject.activeInHierarchy) {
					// Clears the previous slot's highlight first so at most one slot is lit.
					if (hovered >= 0) player.objectControllers[hovered].SetGazedAt(false);
					hovered = I(1);
					player.objectControllers[hovered].SetGazedAt(true);
					player.HoverInventortSlot(hovered);
				}
				break;
			case "press 2":
				// Inactive slots are skipped, as for hover.
				if (player.inventorySlotTransforms[I(1)].gameObject.activeInHierarchy) player.PressInventorySlot(I(1));
				break;
			case "quality 1":
				player.ChangeQuality();
				break;
			case "wait 2":
				Frames(I(1), 0, default);
				break;
			default:
				return false;
		}
		return true;
	}

	public static string State() {
		Player p = Player.Instance;
		Vector3 f = p.transform.forward;
		// An inactive slot shows as "-", an active one by its sprite's name.
		string Slot(int i) => p.inventorySlotTransforms[i].gameObject.activeSelf ? p.inventorySlotRenderers[i].sprite.name : "-";
		// Newlines are escaped so each report line stays one line: the quality text prints with a
		// backslash and n between its two words.
		string Text(TextMeshProUGUI t) => "\"" + t.text.Replace("\n", "\\n") + "\"";
		// Yaw is Atan2(x, z) of the forward vector in degrees: forward (0, 0, 1) gives 0 and (1,
		// 0, 0) gives 90.
		List<string> lines = new List<string> {
			$"player {p.transform.position} yaw {MathF.Atan2(f.x, f.z) * 180 / MathF.PI:0} inventory {(p.inventoryOpen ? "open" : "closed")} gun {p.playerGun.currentGun.name}",
			"slots " + string.Join(", ", Enumerable.Range(0, 6).Select(Slot)),
			$"preview {Text(p.itemDescriptionText)} quality {Text(p.qualityText)}"
		};
		for (int i = 0; i < enemies.Length; i++) {
			lines.Add($"enemy {i} {enemies[i].transform.position} hp {enemies[i].hp} {(enemies[i].enabled ? "alive" : "dead")}");
		}
		// A destroyed crate converts to false, so only crates still present are counted.
		lines.Add("crates " + crates.Count(c => c));
		return string.Join("\n", lines);
	}

	/// <summary>
	/// The parent is set before the local position, because setting the parent keeps the world pose
	/// and would otherwise change the local position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = localPosition;
		return g;
	}

	/// <summary>
	/// Each item gets its own sprite named after it.
	/// </summary>
	static Item MakeItem(string name, Transform parent, Item.ItemType type, int typeId, Color color, string description) {
		Item item = Make(name, parent, Vector3.zero).AddComponent<Item>();
		item.type = type;
		item.typeId = typeId;
		item.image = new Sprite { name = name };
		item.color = color;
		item.descriptiveName = name;
		item.description = description;
		return item;
	}

	/// <summary>
	/// bulletName matches the Bullet prefab in the pool that BuildScene0 makes; the tip sits 0.3 in
	/// front of the gun.
	/// </summary>
	static Gun AddGun(GameObject g) {
		Gun gun = g.AddComponent<Gun>();
		gun.bulletName = "Bullet";
		gun.tip = Make("Tip", g.transform, new Vector3(0, 0, 0.3f)).transform;
		return gun;
	}

	/// <summary>
	/// Runs while the scene loads, when AddComponent calls no Awake; the loader wakes every root
	/// object after this returns, so fields can be wired in any order here.
	/// </summary>
	static void BuildScene0() {
		// Prefabs sit under an inactive object, out of the loop.
		Transform prefabs = Make("Prefabs", null, Vector3.zero).transform;
		prefabs.gameObject.SetActive(false);

		// These are the names PlaySound looks clips up by; their length stays 0, so each sound
		// object is removed at the end of the frame that plays it.
		new GameObject("AudioManager").AddComponent<AudioManager>().clips = new[] { "Bullet", "Hurt", "UIClick", "OpenLoot" }.Select(n => new AudioClip { name = n }).ToArray();

		// Clones of these prefabs get no parent and keep their own active flag, so they come out
		// active and woken.
		GameObject bullet = Make("Bullet", prefabs, Vector3.zero);
		bullet.AddComponent<DefaultBullet>();
		bullet.AddComponent<Rigidbody>();
		bullet.AddComponent<Collider>().radius = 0.05f;
		SpawnPool pool = new GameObject("BulletPool").AddComponent<SpawnPool>();
		pool.poolName = "BulletPool";
		pool.prefabs = new[] { bullet.transform };

		AIManager ai = new GameObject("AIManager").AddComponent<AIManager>();
		ai.hints = new List<Transform>();
		// Four points under the AIManager, each tagged Hint.
		foreach (Vector3 at in new[] { new Vector3(-6, 0, 14), new Vector3(6, 0, 14), new Vector3(0, 0, 3), new Vector3(0, 0, -12) }) {
			Make("Hint", ai.transform, at).tag = "Hint";
		}

		GameObject body = Make("Player", null, new Vector3(0, 1.6f, 0));
		body.tag = "Player";
		body.AddComponent<CharacterController>().radius = 0.6f;
		Player player = body.AddComponent<Player>();
		// The body stands at height 1.6, so the head one unit above it is at world height 2.6.
		player.head = Make("Head", body.transform, Vector3.up).transform;
		hand = Make("Hand", body.transform, new Vector3(0.3f, 0.6f, 0.3f)).transform;
		// The gun starts where the hand is but as the hand's sibling, so turning the hand does not
		// turn this object.
		PlayerGun playerGun = player.playerGun = Make("PlayerGun", body.transform, hand.localPosition).AddComponent<PlayerGun>();
		playerGun.hand = hand;
		playerGun.target = Make("Target", hand, Vector3.forward).transform;
		playerGun.autoshoot = true;
		// Bit masks of layers 8 and 9, the layers given to enemies and crates below.
		playerGun.enemyLayers = 1 << 8;
		playerGun.itemLayers = 1 << 9;
		player.defaultGun = AddGun(MakeItem("Pistol", body.transform, Item.ItemType.gun, 0, Color.white, "Fires once a second.").gameObject).gameObject;
		GameObject overlay = Make("HurtOverlay", player.head, Vector3.forward * 0.1f);
		player.hurtEffect = overlay.AddComponent<HurtEffect>();
		player.hurtEffect.renderer = overlay.AddComponent<SpriteRenderer>();
		player.hurtEffect.renderer.enabled = false;
		PlayerInput input = body.AddComponent<PlayerInput>();
		input.player = player;
		input.hand = hand;

		// The inventory is a root object, not under the player.
		player.inventory = new GameObject("Inventory");
		player.objectControllers = new ObjectController[6];
		player.inventorySlotTransforms = new Transform[6];
		player.inventorySlotRenderers = new SpriteRenderer[6];
		player.emptyInventorySlots = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			// Two rows of three: x = i % 3 * 0.1 - 0.1 and y drops 0.1 per row, so slot 4 sits at
			// (0, -0.1, 0).
			GameObject slot = Make("Slot " + i, player.inventory.transform, new Vector3(i % 3 * 0.1f - 0.1f, i / 3 * -0.1f, 0));
			player.inventorySlotTransforms[i] = slot.transform;
			player.inventorySlotRenderers[i] = slot.AddComponent<SpriteRenderer>();
			player.objectControllers[i] = slot.AddComponent<ObjectController>();
			// Each slot has its own Empty item, a root object with typeId -1.
			player.emptyInventorySlots[i] = MakeItem("Empty", null, Item.ItemType.empty, -1, new Color(0.5f, 0.5f, 0.5f), "Nothing here.").gameObject;
		}
		// Preview and description sit 0.25 right of the middle column; the quality text sits below
		// the second row.
		player.inventoryPreview = Make("Preview", player.inventory.transform, new Vector3(0.25f, 0, 0));
		player.inventoryPreviewRenderer = player.inventoryPreview.AddComponent<SpriteRenderer>();
		player.itemDescriptionText = Make("Description", player.inventory.transform, new Vector3(0.25f, -0.1f, 0)).AddComponent<TextMeshProUGUI>();
		player.qualityText = Make("Quality", player.inventory.transform, new Vector3(0, -0.2f, 0)).AddComponent<TextMeshProUGUI>();
		player.qualityText.text = "Quality\nHigh";

		// One gun prefab shared by both enemies.
		GameObject enemyGun = AddGun(Make("EnemyGun", prefabs, Vector3.zero)).gameObject;
		// Both enemies stand 30 ahead on layer 8, inside enemyLayers, with 1 hp each.
		enemies = new[] { new Vector3(-8, 1, 30), new Vector3(-4, 1, 30) }.Select(at => {
			GameObject g = Make("Enemy", null, at);
			g.layer = 8;
			g.AddComponent<Collider>();
			g.AddComponent<NavMeshAgent>();
			Enemy enemy = g.AddComponent<Enemy>();
			enemy.hp = 1;
			enemy.gun = enemyGun;
			enemy.anim = g.AddComponent<Animator>();
			enemy.gunParent = Make("GunParent", g.transform, new Vector3(0.4f, 0.3f, 0.3f)).transform;
			Make("Head", g.transform, new Vector3(0, 0.6f, 0)).AddComponent<IKControl>().lookAt = true;
			Make("Spine", g.transform, Vector3.zero).AddComponent<IKControl>().rotVector = Vector3.up;
			return enemy;
		}).ToArray();

		Item rifle = MakeItem("Rifle", prefabs, Item.ItemType.gun, 1, new Color(0.2f, 0.6f, 1), "Fires twice a second with rifle ammo.");
		AddGun(rifle.gameObject).fireRate = 0.5f;
		// The ammo shares typeId 1 with the rifle.
		Item ammo = MakeItem("Rifle ammo", prefabs, Item.ItemType.ammo, 1, new Color(1, 0.8f, 0.2f), "Lets the rifle fire.");
		// Crates stand 1.5 to either side of the player on layer 9, inside itemLayers; their loot
		// is one of the inactive prefabs above.
		crates = new[] { (new Vector3(1.5f, 1.2f, 0.3f), rifle), (new Vector3(-1.5f, 1.2f, 0.3f), ammo) }.Select(c => {
			GameObject g = Make("Crate", null, c.Item1);
			g.layer = 9;
			g.AddComponent<Collider>().radius = 0.3f;
			g.AddComponent<AudioSource>().clip = new AudioClip { name = "Rumble" };
			LootBox box = g.AddComponent<LootBox>();
			box.lootPrefab = c.Item2.gameObject;
			return box;
		}).ToArray();
	}
}
