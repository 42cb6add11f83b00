/*
 * Each test boots a fresh game through Program.Start and drives it with text commands through
 * Program.Run. It checks results in three places: the text dump from Program.State, the console
 * log (for lines such as "Sound Bullet"), and the live objects themselves. Console output is
 * redirected into a StringWriter before the start, so everything the game prints from then on can
 * be searched.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test loads scene 0 through the start and drives it with the start's command lines.
public class JobTests {
	/// <summary>
	/// This is the Player at start-up. A scene reload swaps Player.Instance for a new object, while
	/// this field keeps the old one.
	/// </summary>
	Player player;
	StringWriter log = new StringWriter();

	public JobTests() {
		Console.SetOut(log);
		Program.Start();
		player = Player.Instance;
	}

	/// <summary>
	/// Program.Run reports whether it accepted a command, so a typo or an unknown command fails the
	/// test at once instead of being skipped.
	/// </summary>
	void Run(params string[] lines) {
		foreach (string line in lines) Assert.True(Program.Run(line));
	}

	/// <summary>
	/// This is a plain substring match, so a prefix such as "preview \"Rifle\\n" is enough to pass.
	/// </summary>
	void Has(string text) => Assert.Contains(text, Program.State());

	/// <summary>
	/// This turns a world point into yaw and pitch in degrees as seen from the hand. Yaw is
	/// atan2(x, z) and pitch is atan2(y, horizontal length). For example, d = (1, 0, 0) gives
	/// "point 90 0", and d = (0, -1, 1) gives pitch -45. Invariant formatting keeps the decimal
	/// point a '.' whatever the machine's culture.
	/// </summary>
	void PointAt(Vector3 at) {
		Vector3 d = at - Program.hand.position;
		Run(FormattableString.Invariant($"point {MathF.Atan2(d.x, d.z) * 180 / MathF.PI} {MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180 / MathF.PI}"));
	}

	[Fact]
	public void Walk() {
		Run("wait 3");
		Has("player (0.00, 1.20, 0.00)");
		Run("wait 10", "point 90 30", "touch 0 0.3 10");
		Has("player (1.00, 0.60, 0.00)");
		// With the app panel toggled, the same touch leaves the position unchanged.
		Run("app", "touch 0 1 10");
		Has("player (1.00, 0.60, 0.00)");
	}

	[Fact]
	public void SnapTurn() {
		Run("touch -1 0 1", "touch -1 0 1");
		Has("yaw -90");
		// With a wait of 12 between the two right touches, the yaw stays at -90. Back-to-back
		// touches (next line) turn it to 0.
		Run("touch 1 0 1", "wait 12", "touch 1 0 1");
		Has("yaw -90");
		Run("touch 1 0 1", "touch 1 0 1");
		Has("yaw 0");
	}

	[Fact]
	public void InventoryPanel() {
		Run("wait 10", "app", "hover 1");
		Assert.Contains("Sound UIClick", log.ToString());
		Assert.Equal("(0.00, 1.60, 0.50)", player.inventory.transform.position.ToString());
		Has("inventory open");
		Run("app");
		Has("inventory closed");
		Assert.False(player.inventory.activeSelf);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), player.inventorySlotRenderers[1].color);
	}

	[Fact]
	public void HoverSlot() {
		Run("hover 0");
		Has("preview \"\"");
		Run("app", "hover 0");
		Has("preview \"Pistol\\nFires once a second.\"");
		Assert.Equal("Pistol", player.inventoryPreviewRenderer.sprite.name);
		Assert.Equal(new Color(1, 1, 0), player.inventorySlotRenderers[0].color);
	}

	[Fact]
	public void PressSlot() {
		// Both pointing directions, each held for 110 waits, open a crate. The loot is then placed
		// with press 3 or press 4 and equipped through the app panel.
		Run("point 90 0", "wait 110", "press 3", "point -90 0", "app", "press 3");
		Has("gun Pistol");
		Run("app", "touch 0 1 5", "wait 110", "press 4", "app", "press 3");
		Has("gun Rifle");
		log.GetStringBuilder().Clear();
		// Pressing slot 4 again logs a sound at pitch 0.5 and leaves the Rifle equipped.
		Run("press 4");
		Assert.Contains("pitch 0.5", log.ToString());
		Has("gun Rifle");
	}

	[Fact]
	public void Quality() {
		// Each call switches the quality level. The first gives Low with antialiasing 0, and the
		// second gives antialiasing 2.
		Run("quality");
		Has("quality \"Quality\\nLow\"");
		Assert.Equal(0, QualitySettings.antiAliasing);
		Run("quality");
		Assert.Equal(2, QualitySettings.antiAliasing);
	}

	[Fact]
	public void AutoShoot() {
		// Turning death off keeps the long waits from ending in a reload that would replace the
		// player and enemies.
		player.canDie = false;
		Run("point 180 0", "wait 420");
		Enemy enemy = Program.enemies[0];
		PointAt(enemy.transform.position);
		Run("wait 120");
		Assert.Contains("Sound Bullet", log.ToString());
		Assert.Equal(0, enemy.hp);
	}

	[Fact]
	public void EnemyHitAndDeath() {
		Enemy enemy = Program.enemies[0];
		enemy.hp = 2;
		enemy.SendMessage("Hit", 1, SendMessageOptions.DontRequireReceiver);
		Assert.True(enemy.enabled);
		// The second hit takes hp from 1 to 0. That sets the Dead parameter and disables the
		// enemy, its agent and its collider. The position check after 30 waits shows that it no
		// longer moves.
		enemy.SendMessage("Hit", 1, SendMessageOptions.DontRequireReceiver);
		Assert.Equal(1, enemy.anim.parameters["Dead"]);
		Assert.False(enemy.enabled || enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled || enemy.GetComponent<Collider>().enabled);
		string at = enemy.transform.position.ToString();
		Run("wait 30");
		Has("enemy 0 " + at + " hp 0 dead");
	}

	[Fact]
	public void EnemyAI() {
		player.canDie = false;
		Run("point 180 0", "wait 540");
		Has("enemy 0 (6.00, 1.00, 14.00)");
		Has("enemy 1 (-6.00, 1.00, 14.00)");
		Assert.Equal(new[] { "HintTaken", "HintTaken", "Hint", "Hint" }, AIManager.Instance.hints.ConvertAll(h => h.tag));
		Assert.Contains("Line", log.ToString());
		Enemy enemy = Program.enemies[0];
		Vector3 toPlayer = player.transform.position - enemy.transform.position;
		Assert.True(Vector3.Angle(enemy.transform.forward, Vector3.ProjectOnPlane(toPlayer, Vector3.up)) < 5);
		Assert.True(Vector3.Angle(enemy.gunParent.forward, player.transform.position + Vector3.down * 0.3f - enemy.gunParent.position) < 1);
	}

	[Fact]
	public void PlayerHurt() {
		Run("app");
		// This waits up to 600 single steps for the first hurt sound. The hit then closes the
		// inventory and removes the last slot.
		for (int i = 0; i < 600 && !log.ToString().Contains("Sound Hurt"); i++) Run("wait 1");
		Has("inventory closed");
		Has("slots Pistol, Empty, Empty, Empty, Empty, -");
		Assert.True(player.hurtEffect.renderer.enabled);
	}

	[Fact]
	public void Loot() {
		Run("point 90 0", "wait 110");
		Assert.Contains("Sound Rumble", log.ToString());
		Assert.Contains("Sound OpenLoot", log.ToString());
		Has("inventory open");
		Has("preview \"Rifle\\n");
		Run("press 3", "wait 7");
		// Splitting on the phrase gives two parts, which means the open sound was logged exactly
		// once.
		Assert.Equal(2, log.ToString().Split("Sound OpenLoot").Length);
		Has("slots Pistol, Empty, Empty, Rifle, Empty, Empty");
		Has("inventory closed");
		Has("crates 1");
		player.Hit(1);
		Run("point -90 0", "touch 0 1 5", "wait 110");
		Has("slots Pistol, Empty, Empty, Rifle, Empty, Rifle ammo");
		Has("inventory open");
		Run("wait 7");
		Has("crates 0");
	}

	[Fact]
	public void LootRules() {
		AudioSource crate = Program.crates[0].GetComponent<AudioSource>();
		Run("point 90 0", "wait 70", "point 0 0", "wait 1");
		Assert.False(crate.isPlaying);
		Run("point 90 0", "wait 60");
		Has("inventory closed");
		Run("wait 35", "hover 1");
		Has("preview \"Rifle\\n");
		Run("press 0");
		Has("slots Pistol, Empty");
		Run("point 0 0", "app", "app", "press 1");
		Has("slots Pistol, Empty, Empty, Empty, Empty, Empty");
		Has("crates 2");
	}

	[Fact]
	public void AIManagerBudgetDecays() {
		// Seven requests of 0.3 pass and the eighth is refused. The budget stays exhausted after
		// 17 waits and frees room again by 19.
		for (int i = 0; i < 7; i++) Assert.True(AIManager.Instance.AllowAttack(0.3f));
		Assert.False(AIManager.Instance.AllowAttack(0.3f));
		Run("wait 17");
		Assert.False(AIManager.Instance.AllowAttack(0.3f));
		Run("wait 2");
		Assert.True(AIManager.Instance.AllowAttack(0.3f));
	}

	[Fact]
	public void HintReleasedWhenThePlayerReachesIt() {
		player.canDie = false;
		Run("wait 30");
		PointAt(new Vector3(-6, -20, 14));
		Run("touch 0 1 100", "wait 30");
		Assert.Equal(new[] { "Hint", "HintTaken", "HintTaken", "Hint" }, AIManager.Instance.hints.ConvertAll(h => h.tag));
	}

	[Fact]
	public void HitsWithinASecondAreIgnored() {
		// Two hits in the same step, and a third 58 waits later, cost one slot in total. A fourth
		// hit two waits after that costs a second slot.
		player.Hit(1);
		player.Hit(1);
		Run("wait 1");
		Assert.True(player.hurtEffect.renderer.enabled);
		Run("wait 6");
		Assert.False(player.hurtEffect.renderer.enabled);
		Run("wait 51");
		player.Hit(1);
		Has("slots Pistol, Empty, Empty, Empty, Empty, -");
		Run("wait 2");
		player.Hit(1);
		Has("slots Pistol, Empty, Empty, Empty, -, -");
	}

	[Fact]
	public void LosingSlotZeroReloadsTheScene() {
		// Six hits 61 waits apart empty every slot. Losing slot 0 reloads the scene, so
		// Player.Instance is a new object with full slots.
		for (int i = 0; i < 6; i++) {
			player.Hit(1);
			Run("wait 61");
		}
		Assert.NotSame(player, Player.Instance);
		Has("slots Pistol, Empty, Empty, Empty, Empty, Empty");
	}

	[Fact]
	public void GunStaysUsableWhileAmmoOfItsTypeRemains() {
		// The copy of crate 1's first child is made before any looting. Later it is passed to
		// OpenNewItemInventory as an extra item.
		GameObject spare = UnityEngine.Object.Instantiate(Program.crates[1].transform.GetChild(0).gameObject);
		Run("point 90 0", "wait 110", "press 3", "point -90 0", "touch 0 1 5", "wait 110", "press 4");
		player.OpenNewItemInventory(spare);
		Run("press 5");
		player.Hit(1);
		Run("app", "press 3");
		Has("gun Rifle");
	}
}
