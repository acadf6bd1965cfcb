using System.Collections.Generic;
using UnityEngine;

// The art library. All art is missing, so every sprite is a blank placeholder named after its field.
public class Lib {
	public static Lib inst;
	
	public Sprite airShadow, axe, blank, bow, bowBomb, breakWall, crate, crateWood, daggers, doorDown, doorUp, exit, gateSide, hammer, keyDown, keyDownWood, lockUp, particle, playerPushDown, potHit, puddle, shadow, shieldDown, shieldDownWood, shroom, skeletonGold, skeletonPush, spear, stealth, sword, swordFire, texTest;
	public Sprite[] breakables, objects, oil, procBorder, procFloor, procFloorGroup1, procFloorGroup2, procFloorGroup3, procFloorGroup4, procFloorGroup5, procFloorGroup6, procWall, procWallGroup1, procWallGroup2, procWallGroup3, procWallGroup4, procWallGroup5, procWallGroup6, procWallShort, shopFloor, turret, walls;
	public Sprite[] airShadows, entityShadows, overlays;
	public Sprite[] batDown, bishop, bomb, bullUpToLeft, checkpoint, checkpointLight, chestOpen, coin, crabLeft, fighterDown, flame, ghost, ghostHide, hardSwitch, king, mokujin, pigDownTough, pigDownTougher, pigGold, pigPush, pigUpToLeft, playerDown, puddler, runner1, runner2, shopKeeperFront, shroomer, skeleton, skeletonBomb, slimeAttack, slimeIdle, snakeDown, softSwitch, spawner, splitterAttack, splitterGoldAttack, splitterGoldIdle, splitterIdle, stealthBling, telepad, villager1, villager2;
	public List<Sprite> floors;
	public List<Sprite> batDebris, batSetDebris, bishopDebris, breakWallDebris, bullDebris, bullSetDebris, goldDebris, kingDebris, kingSetDebris, leaves, mimicDebris, mimicSetDebris, mokujinDebris, pot1Debris, pot2Debris, potHitDebris, puddlerDebris, puddlerSetDebris, shroomDebris, skeletonDebris, slimeDebris, stoneDebris;
	public Dictionary<string, AnimScene> animWallScenes, bangScenes, batScenes, bishopScenes, bombScenes, bullPuffScenes, checkpointScenes, ghostScenes, hardSwitchScenes, kingScenes, lockScenes, mimicScenes, mokujinScenes, oilShineScenes, puddlerScenes, shopKeeperScenes, shroomScenes, skeletonBombScenes, skeletonScenes, slashScenes, slimeScenes, softSwitchScenes, spawnPuffScenes, stealthBlingScenes;
	// Wall idNs that have a scene in animWallScenes.
	public Dictionary<int, bool> animWalls;
	// Indexed by background, then by wall shadow type 0..5.
	public Dictionary<Map.Back, Sprite[]> wallShadows;
	
	// Tile sheets are indexed by idN - 1 from level files and procedural names.
	const int TILES = 100;
	const int FRAMES = 8;
	const int DEBRIS = 4;
	const int BACKS = 6;
	
	public Lib () {
		inst = this;
		airShadow = new Sprite("airShadow"); axe = new Sprite("axe"); blank = new Sprite("blank"); bow = new Sprite("bow");
		bowBomb = new Sprite("bowBomb"); breakWall = new Sprite("breakWall"); crate = new Sprite("crate"); crateWood = new Sprite("crateWood");
		daggers = new Sprite("daggers"); doorDown = new Sprite("doorDown"); doorUp = new Sprite("doorUp"); exit = new Sprite("exit");
		gateSide = new Sprite("gateSide"); hammer = new Sprite("hammer"); keyDown = new Sprite("keyDown"); keyDownWood = new Sprite("keyDownWood");
		lockUp = new Sprite("lockUp"); particle = new Sprite("particle"); playerPushDown = new Sprite("playerPushDown"); potHit = new Sprite("potHit");
		puddle = new Sprite("puddle"); shadow = new Sprite("shadow"); shieldDown = new Sprite("shieldDown"); shieldDownWood = new Sprite("shieldDownWood");
		shroom = new Sprite("shroom"); skeletonGold = new Sprite("skeletonGold"); skeletonPush = new Sprite("skeletonPush"); spear = new Sprite("spear");
		stealth = new Sprite("stealth"); sword = new Sprite("sword"); swordFire = new Sprite("swordFire"); texTest = new Sprite("texTest");
		
		breakables = Sheet("breakables", TILES); objects = Sheet("objects", TILES); oil = Sheet("oil", TILES);
		procBorder = Sheet("procBorder", TILES); procFloor = Sheet("procFloor", TILES); procWall = Sheet("procWall", TILES);
		procFloorGroup1 = Sheet("procFloorGroup1", TILES); procFloorGroup2 = Sheet("procFloorGroup2", TILES); procFloorGroup3 = Sheet("procFloorGroup3", TILES);
		procFloorGroup4 = Sheet("procFloorGroup4", TILES); procFloorGroup5 = Sheet("procFloorGroup5", TILES); procFloorGroup6 = Sheet("procFloorGroup6", TILES);
		procWallGroup1 = Sheet("procWallGroup1", TILES); procWallGroup2 = Sheet("procWallGroup2", TILES); procWallGroup3 = Sheet("procWallGroup3", TILES);
		procWallGroup4 = Sheet("procWallGroup4", TILES); procWallGroup5 = Sheet("procWallGroup5", TILES); procWallGroup6 = Sheet("procWallGroup6", TILES);
		procWallShort = Sheet("procWallShort", TILES); shopFloor = Sheet("shopFloor", TILES); turret = Sheet("turret", TILES); walls = Sheet("walls", TILES);
		floors = Pieces("floors", TILES);
		
		// Indexed by (int)Map.Back.
		airShadows = Sheet("airShadows", BACKS); entityShadows = Sheet("entityShadows", BACKS); overlays = Sheet("overlays", BACKS);
		wallShadows = new Dictionary<Map.Back, Sprite[]>();
		foreach (Map.Back b in System.Enum.GetValues(typeof(Map.Back))) wallShadows[b] = Sheet("wallShadows" + b, 6);
		
		batDown = Sheet("batDown", FRAMES); bishop = Sheet("bishop", FRAMES); bomb = Sheet("bomb", FRAMES); bullUpToLeft = Sheet("bullUpToLeft", FRAMES);
		checkpoint = Sheet("checkpoint", FRAMES); checkpointLight = Sheet("checkpointLight", FRAMES); chestOpen = Sheet("chestOpen", FRAMES);
		coin = Sheet("coin", FRAMES); crabLeft = Sheet("crabLeft", FRAMES); fighterDown = Sheet("fighterDown", FRAMES); flame = Sheet("flame", FRAMES);
		ghost = Sheet("ghost", FRAMES); ghostHide = Sheet("ghostHide", FRAMES); hardSwitch = Sheet("hardSwitch", FRAMES); king = Sheet("king", FRAMES);
		mokujin = Sheet("mokujin", FRAMES); pigDownTough = Sheet("pigDownTough", FRAMES); pigDownTougher = Sheet("pigDownTougher", FRAMES);
		pigGold = Sheet("pigGold", FRAMES); pigPush = Sheet("pigPush", FRAMES); pigUpToLeft = Sheet("pigUpToLeft", FRAMES); playerDown = Sheet("playerDown", FRAMES);
		puddler = Sheet("puddler", FRAMES); runner1 = Sheet("runner1", FRAMES); runner2 = Sheet("runner2", FRAMES); shopKeeperFront = Sheet("shopKeeperFront", FRAMES);
		shroomer = Sheet("shroomer", FRAMES); skeleton = Sheet("skeleton", FRAMES); skeletonBomb = Sheet("skeletonBomb", FRAMES);
		slimeAttack = Sheet("slimeAttack", FRAMES); slimeIdle = Sheet("slimeIdle", FRAMES); snakeDown = Sheet("snakeDown", FRAMES);
		softSwitch = Sheet("softSwitch", FRAMES); spawner = Sheet("spawner", FRAMES); splitterAttack = Sheet("splitterAttack", FRAMES);
		splitterGoldAttack = Sheet("splitterGoldAttack", FRAMES); splitterGoldIdle = Sheet("splitterGoldIdle", FRAMES); splitterIdle = Sheet("splitterIdle", FRAMES);
		stealthBling = Sheet("stealthBling", FRAMES); telepad = Sheet("telepad", FRAMES); villager1 = Sheet("villager1", FRAMES); villager2 = Sheet("villager2", FRAMES);
		
		batDebris = Pieces("batDebris", DEBRIS); batSetDebris = Pieces("batSetDebris", DEBRIS); bishopDebris = Pieces("bishopDebris", DEBRIS);
		breakWallDebris = Pieces("breakWallDebris", DEBRIS); bullDebris = Pieces("bullDebris", DEBRIS); bullSetDebris = Pieces("bullSetDebris", DEBRIS);
		goldDebris = Pieces("goldDebris", DEBRIS); kingDebris = Pieces("kingDebris", DEBRIS); kingSetDebris = Pieces("kingSetDebris", DEBRIS);
		leaves = Pieces("leaves", DEBRIS); mimicDebris = Pieces("mimicDebris", DEBRIS); mimicSetDebris = Pieces("mimicSetDebris", DEBRIS);
		mokujinDebris = Pieces("mokujinDebris", DEBRIS); pot1Debris = Pieces("pot1Debris", DEBRIS); pot2Debris = Pieces("pot2Debris", DEBRIS);
		potHitDebris = Pieces("potHitDebris", DEBRIS); puddlerDebris = Pieces("puddlerDebris", DEBRIS); puddlerSetDebris = Pieces("puddlerSetDebris", DEBRIS);
		shroomDebris = Pieces("shroomDebris", DEBRIS); skeletonDebris = Pieces("skeletonDebris", DEBRIS); slimeDebris = Pieces("slimeDebris", DEBRIS);
		stoneDebris = Pieces("stoneDebris", DEBRIS);
		
		// Scenes(name, looping scenes, one-shot scenes), names separated by spaces.
		animWalls = new Dictionary<int, bool>() { { 60, true }, { 61, true } };
		animWallScenes = Scenes("animWallScenes", "60 61", "");
		bangScenes = Scenes("bangScenes", "", "idle");
		batScenes = Scenes("batScenes", "up right down left upAir rightAir downAir leftAir", "upJump rightJump downJump leftJump upLand rightLand downLand leftLand");
		bishopScenes = Scenes("bishopScenes", "idle", "in out");
		bombScenes = Scenes("bombScenes", "idle", "");
		bullPuffScenes = Scenes("bullPuffScenes", "", "idle");
		checkpointScenes = Scenes("checkpointScenes", "idle on onLight", "");
		ghostScenes = Scenes("ghostScenes", "idle hide", "death");
		hardSwitchScenes = Scenes("hardSwitchScenes", "up down", "");
		kingScenes = Scenes("kingScenes", "idle", "in out");
		lockScenes = Scenes("lockScenes", "up", "open");
		mimicScenes = Scenes("mimicScenes", "wait", "open");
		mokujinScenes = Scenes("mokujinScenes", "idle ready sleep", "wake death");
		oilShineScenes = Scenes("oilShineScenes", "idle", "");
		puddlerScenes = Scenes("puddlerScenes", "idle ready sleep hide bubbles", "in");
		shopKeeperScenes = Scenes("shopKeeperScenes", "1 2 3", "yay1 yay2 yay3");
		shroomScenes = Scenes("shroomScenes", "", "in");
		skeletonBombScenes = Scenes("skeletonBombScenes", "idle", "");
		skeletonScenes = Scenes("skeletonScenes", "idle", "");
		slashScenes = Scenes("slashScenes", "", "enemy");
		slimeScenes = Scenes("slimeScenes", "idle", "attack");
		softSwitchScenes = Scenes("softSwitchScenes", "up down", "");
		spawnPuffScenes = Scenes("spawnPuffScenes", "", "idle");
		stealthBlingScenes = Scenes("stealthBlingScenes", "idle", "");
	}
	
	Sprite[] Sheet (string name, int count) {
		Sprite[] sheet = new Sprite[count];
		for (int i = 0; i < count; i++) sheet[i] = new Sprite(name + i);
		return sheet;
	}
	
	List<Sprite> Pieces (string name, int count) {
		return new List<Sprite>(Sheet(name, count));
	}
	
	Dictionary<string, AnimScene> Scenes (string name, string loops, string once) {
		Dictionary<string, AnimScene> scenes = new Dictionary<string, AnimScene>();
		foreach (string s in loops.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)) scenes[s] = new AnimScene(Sheet(name + "." + s, 4), 4, true);
		foreach (string s in once.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)) scenes[s] = new AnimScene(Sheet(name + "." + s, 4), 4, false);
		return scenes;
	}
}
