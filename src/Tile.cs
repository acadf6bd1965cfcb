/*
 * Represents whatever occupies one map cell (a floor, a wall or an entity) and builds it from a
 * level-asset name. CreateTile splits the name with PrefixAndNumber. It then either adds to
 * something already on the map (oil, fog, stealth, puddles, wall objects, surprises, spawn links)
 * or constructs a Tile or a subclass. The constructor sets property flags, has GetSprite make the
 * renderer, depth sorter and shadow, places the transform and registers the tile in map.allTiles.
 * The static gc and map must be assigned before any tile is built, and InitRotationConstants must
 * run before ROT, FLIPPEDX or DIR_TO_ROT are read. Kill undoes the graphics and map entries and
 * can spawn a follow-up tile, while the static helpers turn grid cells into world positions by
 * flipping y against gc.height.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class Tile
{
    /// <summary>
    /// Serial number taken from itemCount by the naming constructor and appended to game-object
    /// names (id + itemNum), so each sprite object gets its own name; the parameterless constructor
    /// leaves it 0.
    /// </summary>
    public int itemNum;
    /// <summary>
    /// The name with its first digit run and everything after it removed by PrefixAndNumber, e.g.
    /// "Wall12" gives "Wall"; the switches in the constructor, CreateTile and GetSprite branch on
    /// it, and Kill sets it to "dead".
    /// </summary>
    public string id; //actually behaviour
    /// <summary>
    /// Number parsed from the name, raised to at least 1 when parsing runs; used as a 1-based index
    /// into sprite lists and as the key of expanded, while noCastShadow and noGetShadow are looked
    /// up with idN - 1. SetWallObject sets it to 0.
    /// </summary>
    public int idN; //also behaviour
    public string name; //actual tile name of any position at derivative tiles
    /// <summary>
    /// Every naming-constructor call bumps this, including the filler tiles made by Expand.
    /// </summary>
    public static int itemCount = 0;
    /// <summary>
    /// Shared by all tiles and read during construction (sprite creation through gc, registration
    /// in map), so both must be set before the first tile is made.
    /// </summary>
    public static GameController gc;
    public static Map map;
    /// <summary>
    /// Cleared by Kill and SetSurprise.
    /// </summary>
    public bool active;

    public Pos pos;
    /// <summary>
    /// Spawn copies this to the tile it creates, so a replacement keeps the original starting cell.
    /// </summary>
    public Pos initPos;
    public Prop prop;
    public Dir dir;
    public Quaternion rotation; //how it is rotated
    public bool flippedX; //whether it is flipped (horizontally)

    /// <summary>
    /// Depth GetSprite picks for the main sprite and writes into depthSorter.zPos; the *_Z
    /// constants further down list the values in use.
    /// </summary>
    public float zPos;
    public float yPos; //sets Z to create layering

    public Team team;
    /// <summary>
    /// Created on demand by GetKillSwitch; Kill calls its Trigger.
    /// </summary>
    public Switch killSwitch; //object with Trigger extension
    public bool lookAt;
    /// <summary>
    /// Asset id that Kill passes to Spawn so another tile appears in this cell; set by SetSpawned
    /// from a levelControl marker and cleared by SetSurprise.
    /// </summary>
    public string spawned;
    public SpawnGfx spawnGfx;

    public int roomId; //in what room the tile exists
    public bool fadeKill; //fade out after a kill
    public bool hitKill; //dying tile is ended by a hit
    private bool killed; //don't kill just once

    public Gfx gfx; //used to expand or shrink gfx this is attached to
    public GameObject gameObject;
    public Transform transform;
    public SpriteRenderer renderer;
    public Anim anim;
    /// <summary>
    /// Animations of the overlays; RemoveExtraGfx finds an entry by its renderer, and Kill
    /// deactivates them all.
    /// </summary>
    public List<Anim> extraAnims;
    public List<SpriteRenderer> extraRenderers; //list adds things like jeweled eyes, shadow, blinging shine
    public DepthSorter depthSorter;
    /// <summary>
    /// extraRenderers and extraDepthSorters are always appended together, so index i of one belongs
    /// with index i of the other; Kill destroys them pairwise by that index.
    /// </summary>
    public List<DepthSorter> extraDepthSorters;

    public SpriteRenderer shadowRender;
    public DepthSorter shadowDepthSorter;
    /// <summary>
    /// Any non-null value adds the tile to map.allTiles in the constructor; the value "tile" also
    /// makes Kill remove it from the map through RemoveTile.
    /// </summary>
    public string layerKey; //in case this object is what it is, in a layer

    public int floodTap = 0;

    /// <summary>
    /// Scratch vector shared by every tile for SetPos; only its x and y are written there.
    /// </summary>
    protected static Vector3 objPos;

    /// <summary>
    /// Bit flags so directions can be combined, as ALL_DIRS and the masks in FlankPassage do; each
    /// direction owns one bit, so UP | DOWN is 5.
    /// </summary>
    [Flags]
    public enum Dir
    {
        NONE = 0,
        UP = 1 << 0,
        RIGHT = 1 << 1,
        DOWN = 1 << 2,
        LEFT = 1 << 3
    }

    /// <summary>
    /// Clockwise from UP, in the same order as the UP..LEFT int constants 0..3.
    /// </summary>
    public static Dir[] DIRS = { Dir.UP, Dir.RIGHT, Dir.DOWN, Dir.LEFT };
    /// <summary>
    /// The four directions without UP.
    /// </summary>
    public static Dir[] GATE_DIRS = { Dir.RIGHT, Dir.DOWN, Dir.LEFT };
    public static Dir ALL_DIRS = Dir.UP | Dir.RIGHT | Dir.DOWN | Dir.LEFT;

    /// <summary>
    /// Opposite direction; NONE maps to itself here and in the two turning tables below.
    /// </summary>
    public static Dictionary<Dir, Dir> FLIP_DIR = new Dictionary<Dir, Dir>() {
        { Dir.UP, Dir.DOWN }, { Dir.RIGHT, Dir.LEFT }, { Dir.DOWN, Dir.UP }, { Dir.LEFT, Dir.RIGHT }, { Dir.NONE, Dir.NONE }
    };

    /// <summary>
    /// Quarter turn clockwise, e.g. UP to RIGHT; DIR_LEFT below is its inverse, a quarter turn
    /// counter-clockwise.
    /// </summary>
    public static Dictionary<Dir, Dir> DIR_RIGHT = new Dictionary<Dir, Dir>() {
        { Dir.UP, Dir.RIGHT }, { Dir.RIGHT, Dir.DOWN }, { Dir.DOWN, Dir.LEFT }, { Dir.LEFT, Dir.UP }, { Dir.NONE, Dir.NONE }
    };

    public static Dictionary<Dir, Dir> DIR_LEFT = new Dictionary<Dir, Dir>() {
        { Dir.UP, Dir.LEFT }, { Dir.RIGHT, Dir.UP }, { Dir.DOWN, Dir.RIGHT }, { Dir.LEFT, Dir.DOWN }, { Dir.NONE, Dir.NONE }
    };

    /// <summary>
    /// Indices into ROT and the values of DIR_TO_INT and INT_TO_DIR, where NONE pairs with -1.
    /// </summary>
    public const int UP = 0;
    public const int RIGHT = 1;
    public const int DOWN = 2;
    public const int LEFT = 3;

    //to turn dirs to int
    public static Dictionary<Dir, int> DIR_TO_INT = new Dictionary<Dir, int>() {
        { Dir.UP, UP }, { Dir.RIGHT, RIGHT }, { Dir.DOWN, DOWN }, { Dir.LEFT, LEFT}, { Dir.NONE, -1}
    };

    //to turn int to dirs
    public static Dictionary<int, Dir> INT_TO_DIR = new Dictionary<int, Dir>() {
        { -1, Dir.NONE }, { UP, Dir.UP }, { RIGHT, Dir.RIGHT }, { DOWN, Dir.DOWN }, { LEFT, Dir.LEFT}
    };

    public static Dictionary<Dir, string> DIR_TO_STRING = new Dictionary<Dir, string>() {
        { Dir.UP, "up" }, { Dir.RIGHT, "right" }, { Dir.DOWN, "down" }, { Dir.LEFT, "left" }, { Dir.NONE, "none" }
    };

    /// <summary>
    /// Unit steps in world axes: Vector3.up is +y, which on the grid is a smaller row because world
    /// positions subtract pos.y from gc.height. There is no NONE entry, so only the four single
    /// directions can be looked up.
    /// </summary>
    public static Dictionary<Dir, Vector3> DIR_TO_STEP = new Dictionary<Dir, Vector3>() {
        { Dir.UP, Vector3.up }, { Dir.RIGHT, Vector3.right }, { Dir.DOWN, Vector3.down }, { Dir.LEFT, Vector3.left }
    };

    /// <summary>
    /// Bit flags combined with | and tested with &amp;; bits 0 to 26 are used, so every combination
    /// fits in an int.
    /// </summary>
    [Flags]
    public enum Prop
    {
        NONE = 0,
        WALL = 1 << 0,
        WALKABLE = 1 << 1,
        OIL = 1 << 2,
        MONSTER = 1 << 3,
        HEAVY = 1 << 4,
        FIRE_PROOF = 1 << 5,
        BREAKABLE = 1 << 6,
        COLLECTIBLE = 1 << 7,
        SWAPPABLE = 1 << 8,
        NO_SHADOW = 1 << 9,
        FOLLOWER = 1 << 10,
        FRIEND = 1 << 11,
        PLAYER_IGNORE = 1 << 12,
        ENEMY_IGNORE = 1 << 13,
        PUSH = 1 << 14,
        SURVIVE_ROOM = 1 << 15,
        GATE = 1 << 16,
        GOLD = 1 << 17,
        PROC = 1 << 18,
        CRATE = 1 << 19,
        FIRE = 1 << 20,
        STEALTH = 1 << 21,
        FOG = 1 << 22,

        NO_AI_FLOOD = 1 << 23,
        BOMB = 1 << 24,
        PUDDLE = 1 << 25,
        INVULNERABLE = 1 << 26
    }

    /// <summary>
    /// Mask of the two flags added by SetStealth and SetFog; a cell with either one matches it.
    /// </summary>
    public const Prop HIDE_PLAYER = Prop.STEALTH | Prop.FOG;

    public enum Team
    {
        ENEMY,
        PLAYER
    }

    /// <summary>
    /// Names listed here bypass digit parsing in PrefixAndNumber, so they come back whole with idN
    /// 1.
    /// </summary>
    public static Dictionary<string, bool> notNumbered = new Dictionary<string, bool>();
    public static Dictionary<string, bool> notRotated = new Dictionary<string, bool>();
    /// <summary>
    /// Rank of each layer key, from background 0 up to levelControl 3.
    /// </summary>
    public static Dictionary<string, int> zLayer = new Dictionary<string, int>() { { "background", 0 }, { "tile", 1 }, { "entity", 2 }, { "levelControl", 3 } };

    //wall assets with idN of these numbers won't cast shadows in the wall shadow system
    public static Dictionary<int, bool> noCastShadow = new Dictionary<int, bool>() {
        { -1, true }, { 7, true }, { 8, true }, { 9, true }, { 12, true }, { 13, true }, { 34, true }, { 35, true }, { 36, true }, { 55, true }, { 56, true },
        { 57, true }, { 62, true }, { 63, true }
    };

    //only wall assets with idN not of these numbers will get shadows from wall shadow system
    public static Dictionary<int, bool> noGetShadow = new Dictionary<int, bool>() {
        { 4, true }, { 5, true }, { 6, true }, { 7, true }, { 8, true }, { 9, true }, { 10, true }, { 69, true }, { 70, true }, { 71, true }, { 72, true },
        { 73, true }, { 74, true }, { 75, true }
    };

    //assets that asset list says are larger
    public static Dictionary<int, int> expanded = new Dictionary<int, int>() {
        { 11, 1}, { 12, 1}, { 22, 1}, { 49, 3}, { 59, 1 }, { 60, 1 }, { 69, 1 }, { 70, 1 }, { 71, 1 }, { 72, 1 }
    };

    /// <summary>
    /// Leaves every field at its default: no sprite, no position, no itemNum and no entry in
    /// map.allTiles.
    /// </summary>
    public Tile()
    {
    }

    /// <summary>
    /// Example: "Wall12" gives id "Wall", idN 12 and the WALL flag; expanded maps idN 12 to 1, so
    /// Expand(1) adds a filler wall one cell to the right before GetSprite loads walls[11]. Ids not
    /// listed in the switch start with no flags.
    /// </summary>
    public Tile(string name, int x, int y, string layerKey = "entity")
    {
        active = true;
        // Post-increment: the first tile gets 0 and the counter moves on to 1.
        itemNum = itemCount++;
        this.name = name;
        id = PrefixAndNumber(name, out idN);

        // Both start on the same cell; initPos keeps it even if pos is changed later.
        pos = initPos = new Pos(x, y);

        //unique tiles go into the map to keep track of individual state
        this.layerKey = layerKey;

        // Flags are added with |= below; the procedural wall group also gets PROC, which lets
        // GetWallShadow ignore the noGetShadow list for those tiles.
        prop = Prop.NONE;
        switch (id)
        {
            case "Floor":
                prop |= Prop.WALKABLE;
                break;
            case "FloorProc":
            case "FloorAProc":
            case "FloorBProc":
            case "FloorCProc":
            case "FloorDProc":
            case "FloorEProc":
            case "FloorFProc":
                prop |= Prop.WALKABLE | Prop.PROC;
                break;
            case "FloorShop":
                prop |= Prop.WALKABLE | Prop.PROC;
                break;
            case "WallProc":
            case "WallShortProc":
            case "WallAProc":
            case "WallBProc":
            case "WallCProc":
            case "WallDProc":
            case "WallEProc":
            case "WallFProc":
            case "WallBorder":
                prop |= Prop.WALL | Prop.PROC;
                // expanded is keyed by idN itself, and its value is how many extra cells to the
                // right the wall claims, e.g. idN 49 claims 3.
                if (expanded.ContainsKey(idN)) Expand(expanded[idN]);
                break;
            case "Wall":
                prop |= Prop.WALL;
                if (expanded.ContainsKey(idN)) Expand(expanded[idN]);
                break;
        }

        //get the sprite and make a gameObject and transform
        //will build animation too
        GetSprite();

        // GetSprite returns before making any object for marker ids such as "AreaSwitch" or "-",
        // so only tiles that got an object are positioned.
        if (gameObject != null) SetGfxToTile();

        //set into the map
        if (layerKey != null)
        {
            // Any non-null key registers, including the empty string CreateTile passes for
            // Surprise and LookAt; Kill removes the tile from this list again.
            map.allTiles.Add(this);
        }
    }

    #region TileCreation

    /// <summary>
    /// Factory for level assets: id is the full asset name such as "Turret3", and PrefixAndNumber
    /// splits it into the prefix name and num. Returns the new tile, or null when the asset only
    /// marks or changes something already on the map. levelControl markers never make a tile of
    /// their own: Surprise and LookAt are run again with an empty layer key so they reach the main
    /// switch, and any other marker becomes the spawned id of the entity in that cell.
    /// </summary>
    public static Tile CreateTile(string id, int x, int y, string layerKey)
    {
        Tile ret = null;
        int num;
        string name = PrefixAndNumber(id, out num);

        if (layerKey == "levelControl")
        {
            switch (name)
            {
                case "Surprise":
                    CreateTile(id, x, y, string.Empty);
                    return null;
                case "LookAt":
                    CreateTile(id, x, y, string.Empty);
                    return null;
                default:
                    // Kill later passes this id to Spawn, so the marker decides what appears in
                    // the cell once the entity there dies.
                    map.layers["entity"].TryGetValue(new Pos(x, y), out ret);
                    if (ret != null) ret.SetSpawned(id);
                    return null;
            }
        }

        switch (name)
        {
            case "AreaSwitch":
                // Only stores num for the cell; no tile is made.
                map.areaSwitches[new Pos(x, y)] = num;
                return null;
            case "Bishop":
                ret = new Bishop(id, x, y);
                break;
            case "Axe":
                ret = new Weapon(id, x, y);
                break;
            case "Bomb":
                ret = new Bomb(id, x, y, true);
                break;
            case "Bow":
                ret = new Weapon(id, x, y);
                break;
            case "BowBomb":
                ret = new Weapon(id, x, y);
                break;
            case "Breakable":
                //asset list only specifies "Breakable" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Breakable(id, x, y);
                break;
            case "BreakableLoot":
                //asset list only specifies "BreakableLoot" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Breakable(id, x, y);
                break;
            case "BreakableTrap":
                //asset list only specifies "BreakableTrap" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Breakable(id, x, y);
                break;
            case "BreakWall":
                ret = new Breakable(id, x, y);
                break;
            case "Checkpoint":
                ret = new Checkpoint(id, x, y);
                break;
            case "Chest":
                ret = new Chest(id, x, y);
                break;
            case "Coin":
                ret = new Coin(id, x, y);
                break;
            case "Crate":
                ret = new Crate(id, x, y, false);
                break;
            case "CrateWood":
                ret = new Crate(id, x, y, true);
                break;
            case "Daggers":
                ret = new Weapon(id, x, y);
                break;
            case "Door":
                ret = new Door(id, x, y);
                break;
            case "Exit":
                ret = new Exit(id, x, y);
                break;
            case "Fighter":
                ret = new Friend(id, x, y, Friend.Type.FIGHTER, false);
                break;
            case "FireBall":
                // num - 1 indexes INT_TO_DIR, where 0..3 are UP, RIGHT, DOWN and LEFT: "FireBall2"
                // faces RIGHT, and a bare "FireBall" gets num 1 and faces UP.
                ret = new FireBall(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "Flame":
                //asset list doesn't care about the color variation
                if (id == name) id += Rng.GetInt1(3);
                ret = new Flame(id, x, y);
                break;
            case "Fog":
                // Assets like this one look up the floor or wall already in map.tiles and add an
                // overlay or flag to it; if that cell is empty the asset is dropped, and null is
                // returned either way.
                map.tiles.TryGetValue(new Pos(x, y), out ret);
                if (ret != null) ret.SetFog();
                return null;
            case "Ghost":
                ret = new Ghost(id, x, y);
                break;
            case "Hammer":
                ret = new Weapon(id, x, y);
                break;
            case "HardSwitch":
                ret = new Switch(id, x, y);
                break;
            case "Hopper":
                ret = new Hopper(id, x, y);
                break;
            case "KeyItem":
                ret = new Follower(id, x, y, Follower.Type.KEY);
                break;
            case "KeyItemWood":
                ret = new Follower(id, x, y, Follower.Type.KEY_WOOD);
                break;
            case "King":
                ret = new King(id, x, y);
                break;
            case "Lock":
                ret = new Lock(id, x, y);
                break;
            case "LookAt":
                // LookAt and Surprise look in the entity layer instead, so the entity must already
                // be placed when its marker is processed, or nothing happens.
                map.layers["entity"].TryGetValue(new Pos(x, y), out ret);
                if (ret != null) ret.lookAt = true;
                return null;
            case "Mimic": //pretends to be a chest, could be id == "Chest"
                ret = new Mimic(id, x, y);
                break;
            case "Mokujin":
                ret = new Mokujin(id, x, y);
                break;
            case "Object":
                map.tiles.TryGetValue(new Pos(x, y), out ret);
                // num picks the object sprite; SetWallObject also turns the cell into a wall.
                if (ret != null) ret.SetWallObject(num);
                return null;
            case "Oil":
                map.tiles.TryGetValue(new Pos(x, y), out ret);
                if (ret != null) ret.SetOil(num);
                return null;
            case "Player":
                // Outside procedural maps the marker's cell becomes a checkpoint. On a replay the
                // player moves to Map.playerStart, and when a checkpoint load is pending the flag
                // is used up; if playerStart is missing from map.tiles or not WALKABLE, the marker
                // cell is used and saved as the new start. On first play the look-at register is
                // cleared, and once the player exists the checkpoint is set and the camera starts
                // on the player.
                Checkpoint check = null;

                if (!Map.procedural)
                {
                    //markers placed after player are counted as checkpoints
                    check = new Checkpoint("Checkpoint", x, y);

                    if (!Map.firstPlay)
                    {
                        int origX = x;
                        int origY = y;
                        x = Map.playerStart.x;
                        y = Map.playerStart.y;

                        if (Map.loadCheckpoint)
                        {
                            Map.loadCheckpoint = false;
                            Map.camStart = CamAtTile(Map.playerStart);

                            // ret is only scratch for this walkability check; the Player
                            // assignment below overwrites it.
                            map.tiles.TryGetValue(new Pos(x, y), out ret);
                            if (ret == null || (ret.prop & Prop.WALKABLE) == 0)
                            {
                                x = origX;
                                y = origY;
                                Map.playerStart = new Pos(x, y);
                                Map.camStart = CamAtTile(Map.playerStart);
                            }
                        }
                    }
                    else
                    {
                        CameraControl.lookAtRegister.Clear();
                    }
                }

                // Also stored in gc.player, which SetSpawn reads for sound distances.
                ret = gc.player = new Player(x, y, Map.startDir);

                if (!Map.procedural && Map.firstPlay)
                {
                    // check is non-null here, because this branch needs !Map.procedural, the same
                    // condition that created it.
                    check.SetCheckpoint();
                    Map.camStart = ret.ToCam();
                }

                break;
            case "PlayerPush":
                ret = new PlayerPush(id, x, y, false);
                break;
            case "PotHit":
                ret = new Breakable(id, x, y);
                break;
            case "Puddle":
                map.tiles.TryGetValue(new Pos(x, y), out ret);
                if (ret != null) ret.SetPuddle();
                return null;
            case "Puddler":
                ret = new Puddler(id, x, y);
                break;
            case "Runner":
                //asset list only specifies "Runner" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Friend(id, x, y, Friend.Type.RUNNER, false);
                break;
            case "RunnerKey":
                //asset list only specifies "RunnerKey" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Friend(id, x, y, Friend.Type.RUNNER, true);
                break;
            case "SecretSwitch":
                ret = new Switch(id, x, y);
                break;
            case "Shield":
                ret = new Follower(id, x, y, Follower.Type.SHIELD);
                break;
            case "ShieldShop":
                ret = new Purchasable(id, x, y);
                break;
            case "ShieldWood":
                ret = new Follower(id, x, y, Follower.Type.SHIELD_WOOD);
                break;
            case "ShieldWoodShop":
                ret = new Purchasable(id, x, y);
                break;
            case "ShopKeeper":
                ret = new Brick(id, x, y, true);
                break;
            case "Shroom":
            case "ShroomSpawn":
                ret = new Breakable(id, x, y);
                break;
            case "Shroomer":
                ret = new Shroomer(id, x, y);
                break;
            case "Skeleton":
                //sketelon actually is based on Monster
                ret = new Monster(id, x, y, Monster.Race.SKULL, Prop.NONE);
                break;
            case "SkeletonBomb":
                //sketelon actually is based on Monster
                ret = new Monster(id, x, y, Monster.Race.SKULL, Prop.BOMB);
                break;
            case "SkeletonGold":
                //sketelon actually is based on Monster
                ret = new Monster(id, x, y, Monster.Race.SKULL, Prop.GOLD);
                break;
            case "SkeletonPush":
                //sketelon actually is based on Monster
                ret = new Monster(id, x, y, Monster.Race.SKULL, Prop.PUSH);
                break;
            case "Slime":
                //asset list only specifies "Slime" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Monster(id, x, y, Monster.Race.SLIME);
                break;
            case "Spawner":
                ret = new Spawner(id, x, y);
                break;
            case "Spear":
                ret = new Weapon(id, x, y);
                break;
            case "Splitter":
                //asset list only specifies "Splitter" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Splitter(id, x, y);
                break;
            case "SplitterGold":
                //asset list only specifies "Splitter" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Splitter(id, x, y, Prop.GOLD);
                break;
            case "Snake":
                ret = new Snake(id, x, y);
                break;
            case "SoftSwitch":
                ret = new Switch(id, x, y);
                break;
            case "Stealth":
                map.tiles.TryGetValue(new Pos(x, y), out ret);
                if (ret != null) ret.SetStealth();
                return null;
            case "Sword":
                ret = new Weapon(id, x, y);
                break;
            case "SwordFire":
                ret = new Weapon(id, x, y);
                break;
            case "Surprise":
                map.layers["entity"].TryGetValue(new Pos(x, y), out ret);
                if (ret != null)
                {
                    // SetSurprise kills the entity and returns a Surprise built from its name,
                    // which takes over the entity-layer slot.
                    ret = ret.SetSurprise();
                    map.layers["entity"][new Pos(x, y)] = ret;
                }
                return null;
            case "TelePad":
                ret = new TelePad(id, x, y);
                break;
            case "Turret":
                ret = new Turret(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "Turner":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new Turner(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "TurnerCharge":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new TurnerCharge(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "TurnerGold":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new Turner(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "TurnerPush":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new Turner(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "TurnerTough":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new Turner(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "TurnerTougher":
                //asset list doesn't care about dir
                if (id == name) num = Rng.GetInt1(4);
                ret = new Turner(id, x, y, INT_TO_DIR[num - 1]);
                break;
            case "Villager":
                //asset list only specifies "Villager" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Friend(id, x, y, Friend.Type.STILL, false);
                break;
            case "VillagerKey":
                //asset list only specifies "VillagerKey" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Friend(id, x, y, Friend.Type.STILL, true);
                break;
            case "Wall":
                //sorry
                if (layerKey == "levelControl") return null;
                ret = new Tile(id, x, y, layerKey);
                break;
            case "Walker":
                //asset list only specifies "Walker" sometimes
                if (id == name) id += Rng.GetInt1(2);
                ret = new Walker(id, x, y);
                break;
            default:
                //sorry
                if (layerKey == "levelControl") return null;
                // Floors, walls and any prefix not listed become plain Tiles on the given layer.
                ret = new Tile(id, x, y, layerKey);
                break;
        }

        return ret;
    }
    #endregion

    /// <summary>
    /// Splits an asset name at its first digit run: "FloorAProc5" gives "FloorAProc" and 5,
    /// "Wall07" gives "Wall" and 7, and "Wall0" gives idN 1 because values below 1 are raised to 1.
    /// Text after the digits is dropped. A null name, a name in notNumbered or a name without
    /// digits comes back unchanged with idN 1.
    /// </summary>
    public static string PrefixAndNumber(string name, out int idN)
    {
        if (name != null && !(notNumbered.ContainsKey(name)))
        {
            Regex r = new Regex("\\d+");
            MatchCollection m = r.Matches(name);
            if (m.Count > 0)
            {
                idN = int.Parse(m[0].Value);
                if (idN < 1) idN = 1;
                // IndexOf finds the first occurrence of the digit text, which is this match
                // because it is the first digit run, so the result is everything before the
                // number.
                return name.Substring(0, name.IndexOf(m[0].Value));
            }
        }

        idN = 1;
        return name;
    }

    /// <summary>
    /// Chooses sprite, depth and shadow from id, keeping texTest for ids not listed. Sprite lists
    /// are indexed with idN - 1, so idN 1 picks element 0. The first call creates the sprite
    /// object; later calls, such as the one from SetAsWall, reuse the renderer and only change its
    /// sprite and name.
    /// </summary>
    public virtual void GetSprite()
    {
        Sprite sprite = Lib.inst.texTest;
        zPos = 0;
        bool shadow = false;
        bool anims = false;

        switch (id)
        {
            case "": sprite = Lib.inst.blank; break;
            // These ids return before a renderer exists, so the constructor skips placement and
            // nothing is drawn.
            case "-": return;
            case "AreaSwitch": return;
            case "Axe": sprite = Lib.inst.axe; zPos = COIN_Z; shadow = true; break;
            case "Bishop": sprite = Lib.inst.bishop[0]; zPos = OBJ_Z; shadow = true; break;
            case "Breakable": sprite = Lib.inst.breakables[idN - 1]; zPos = OBJ_Z; shadow = true; break;
            case "BreakableLoot": sprite = Lib.inst.breakables[idN - 1]; zPos = OBJ_Z; shadow = true; break;
            case "BreakableTrap": sprite = Lib.inst.breakables[idN - 1]; zPos = OBJ_Z; shadow = true; break;
            case "BreakWall": sprite = Lib.inst.breakWall; zPos = OBJ_Z; break;
            case "Bomb": sprite = Lib.inst.bomb[0]; zPos = OBJ_Z; shadow = true; break;
            case "BombSource": return;
            case "Bow": sprite = Lib.inst.bow; zPos = COIN_Z; shadow = true; break;
            case "BowBomb": sprite = Lib.inst.bowBomb; zPos = COIN_Z; shadow = true; break;
            case "Checkpoint": sprite = Lib.inst.checkpoint[0]; zPos = 2f; break;
            case "Chest": sprite = Lib.inst.chestOpen[0]; zPos = OBJ_Z; shadow = true; break;
            case "Coin": sprite = Lib.inst.coin[0]; zPos = COIN_Z; shadow = true; break;
            case "Crate": sprite = Lib.inst.crate; zPos = OBJ_Z; shadow = true; break;
            case "CrateWood": sprite = Lib.inst.crateWood; zPos = OBJ_Z; shadow = true; break;
            case "Daggers": sprite = Lib.inst.daggers; zPos = COIN_Z; shadow = true; break;
            // idN 1 selects the up-facing door sprite and any other number the down-facing one.
            case "Door": sprite = (idN == 1) ? Lib.inst.doorUp : Lib.inst.doorDown; zPos = 2f; break;
            case "Exit": sprite = Lib.inst.exit; zPos = 2f; break;
            case "Explosion": return;
            case "Fighter": sprite = Lib.inst.fighterDown[0]; zPos = OBJ_Z; shadow = true; break;
            case "FireBall": sprite = Lib.inst.blank; zPos = 15.6f; break;
            case "Flame": sprite = Lib.inst.flame[0]; zPos = 2f; break;

            //floor types
            case "Floor": if (idN - 1 < Lib.inst.floors.Count) sprite = Lib.inst.floors[idN - 1];
                //some floors assets are actually those numbers but not in the sprite sheet, so substituting a similar type
                if (idN == 64) //wavy floor is diamond on one color
                { if (((pos.x & 1) == (pos.y & 1))) sprite = Lib.inst.floors[31]; }
                else if (idN == 39)
                { if (((pos.x & 1) == (pos.y & 1))) sprite = Lib.inst.floors[37]; }
                else if (idN == 77)
                { if (((pos.x & 1) == (pos.y & 1))) sprite = Lib.inst.floors[53]; else sprite = Lib.inst.floors[54]; }
                // The Floor case above takes floors[idN - 1] only when that index exists and
                // otherwise keeps texTest. (pos.x & 1) == (pos.y & 1) holds on alternate cells
                // like a checkerboard: (2,4) and (3,5) match, (2,3) does not. Floors 64 and 39
                // swap in another floor on matching cells only, while 77 uses floors[53] on
                // matching cells and floors[54] on the rest.
                break;
            case "FloorShop": sprite = Lib.inst.shopFloor[idN - 1]; break;

            //procedural
            case "FloorAProc": sprite = Lib.inst.procFloorGroup1[idN - 1]; break;
            case "FloorBProc": sprite = Lib.inst.procFloorGroup2[idN - 1]; break;
            case "FloorCProc": sprite = Lib.inst.procFloorGroup3[idN - 1]; break;
            case "FloorDProc": sprite = Lib.inst.procFloorGroup4[idN - 1]; break;
            case "FloorEProc": sprite = Lib.inst.procFloorGroup5[idN - 1]; break;
            case "FloorFProc": sprite = Lib.inst.procFloorGroup6[idN - 1]; break;
            case "FloorProc": sprite = Lib.inst.procFloor[idN - 1]; break;
            //end types

            case "Gate": sprite = Lib.inst.gateSide; zPos = OBJ_Z; break;
            // 15.65 falls between COIN_Z and OBJ_Z.
            case "Ghost": sprite = Lib.inst.ghost[0]; zPos = 15.65f; shadow = true; break;
            case "Hammer": sprite = Lib.inst.hammer; zPos = COIN_Z; shadow = true; break;
            case "HardSwitch": sprite = Lib.inst.hardSwitch[0]; zPos = 2f; break;
            case "Hopper": sprite = Lib.inst.batDown[0]; zPos = 15.8f; shadow = true; break;
            case "KeyItem": sprite = Lib.inst.keyDown; zPos = OBJ_Z; shadow = true; break;
            case "KeyItemWood": sprite = Lib.inst.keyDownWood; zPos = OBJ_Z; shadow = true; break;
            case "KillSwitch": return;
            case "King": sprite = Lib.inst.king[0]; zPos = OBJ_Z; shadow = true; break;
            case "Lock": sprite = Lib.inst.lockUp; zPos = OBJ_Z; break;
            case "Mimic": sprite = Lib.inst.chestOpen[0]; zPos = OBJ_Z; shadow = true; break;  //id "Chest" are equivalent
            case "Mokujin": sprite = Lib.inst.mokujin[0]; zPos = OBJ_Z; shadow = true; break;
            case "PauseSpawn": return;
            case "Player": sprite = Lib.inst.playerDown[0]; zPos = OBJ_Z; shadow = true; break;
            case "PlayerPush": sprite = Lib.inst.playerPushDown; zPos = OBJ_Z; shadow = true; break;
            case "PotHit": sprite = Lib.inst.potHit; zPos = OBJ_Z; shadow = true; break;
            case "Puddler": sprite = Lib.inst.puddler[0]; zPos = OBJ_Z; shadow = true; break;
            case "RunnerKey": sprite = (idN == 1) ? Lib.inst.runner1[0] : Lib.inst.runner2[0]; zPos = OBJ_Z; shadow = true; break;
            case "Runner": sprite = (idN == 1) ? Lib.inst.runner1[0] : Lib.inst.runner2[0]; zPos = OBJ_Z; shadow = true; break;
            case "Shield": sprite = Lib.inst.shieldDown; zPos = OBJ_Z; shadow = true; break;
            case "ShieldShop": sprite = Lib.inst.shieldDown; zPos = COIN_Z; shadow = true; break;
            case "ShieldWood": sprite = Lib.inst.shieldDownWood; zPos = OBJ_Z; shadow = true; break;
            case "ShieldWoodShop": sprite = Lib.inst.shieldDownWood; zPos = COIN_Z; shadow = true; break;
            case "ShopKeeper": sprite = Lib.inst.shopKeeperFront[0]; zPos = OBJ_Z; shadow = true; break;
            case "ShroomSpawn":
            case "Shroom": sprite = Lib.inst.shroom; zPos = OBJ_Z; shadow = true; break;
            case "Shroomer": sprite = Lib.inst.shroomer[0]; zPos = OBJ_Z; shadow = true; break;
            case "Slime": sprite = (idN == 1) ? Lib.inst.slimeAttack[0] : Lib.inst.slimeIdle[0]; zPos = OBJ_Z; shadow = true; break;
            case "SecretSwitch": sprite = Lib.inst.blank; break;
            case "Skeleton": sprite = Lib.inst.skeleton[0]; zPos = OBJ_Z; shadow = true; break;
            case "SkeletonBomb": sprite = Lib.inst.skeletonBomb[0]; zPos = OBJ_Z; shadow = true; break;
            case "SkeletonGold": sprite = Lib.inst.skeletonGold; zPos = OBJ_Z; shadow = true; break;
            case "SkeletonPush": sprite = Lib.inst.skeletonPush; zPos = OBJ_Z; shadow = true; break;
            case "Spawner": sprite = Lib.inst.spawner[0]; zPos = OBJ_Z; shadow = true; break;
            case "Spear": sprite = Lib.inst.spear; zPos = COIN_Z; shadow = true; break;
            case "Splitter": sprite = (idN == 1) ? Lib.inst.splitterAttack[0] : Lib.inst.splitterIdle[0]; zPos = OBJ_Z; shadow = true; break;
            case "SplitterGold": sprite = (idN == 1) ? Lib.inst.splitterGoldAttack[0] : Lib.inst.splitterGoldIdle[0]; zPos = OBJ_Z; shadow = true; break;
            case "Snake": sprite = Lib.inst.snakeDown[0]; zPos = OBJ_Z; shadow = true; break;
            case "SoftSwitch": sprite = Lib.inst.softSwitch[0]; zPos = 2f; break;
            case "Sword": sprite = Lib.inst.sword; zPos = COIN_Z; shadow = true; break;
            case "SwordFire": sprite = Lib.inst.swordFire; zPos = COIN_Z; shadow = true; break;
            case "Surprise": return;
            case "TelePad": sprite = Lib.inst.telepad[0]; zPos = 1f; break;
            case "Turner": sprite = Lib.inst.pigUpToLeft[0]; zPos = OBJ_Z; shadow = true; break;
            case "TurnerCharge": sprite = Lib.inst.bullUpToLeft[0]; zPos = OBJ_Z; shadow = true; break;
            case "TurnerGold": sprite = Lib.inst.pigGold[0]; zPos = OBJ_Z; shadow = true; break;
            case "TurnerPush": sprite = Lib.inst.pigPush[0]; zPos = OBJ_Z; shadow = true; break;
            case "TurnerTough": sprite = Lib.inst.pigDownTough[0]; zPos = OBJ_Z; shadow = true; break;
            case "TurnerTougher": sprite = Lib.inst.pigDownTougher[0]; zPos = OBJ_Z; shadow = true; break;
            case "Turret": sprite = Lib.inst.turret[idN - 1]; zPos = OBJ_Z; break;
            case "Villager": sprite = (idN == 1) ? Lib.inst.villager1[0] : Lib.inst.villager2[0]; zPos = OBJ_Z; shadow = true; break;
            case "VillagerKey": sprite = (idN == 1) ? Lib.inst.villager1[0] : Lib.inst.villager2[0]; zPos = OBJ_Z; shadow = true; break;
            // Wall is the only case that sets anims, so only walls reach the animation switch
            // below.
            case "Wall": sprite = Lib.inst.walls[idN - 1]; zPos = OBJ_Z; anims = true; break;

            //Procedural
            case "WallProc": sprite = Lib.inst.procWall[idN - 1]; zPos = OBJ_Z; break;
            case "WallShortProc": sprite = Lib.inst.procWallShort[idN - 1]; zPos = OBJ_Z; break;
            case "WallAProc": sprite = Lib.inst.procWallGroup1[idN - 1]; zPos = OBJ_Z; break;
            case "WallBProc": sprite = Lib.inst.procWallGroup2[idN - 1]; zPos = OBJ_Z; break;
            case "WallCProc": sprite = Lib.inst.procWallGroup3[idN - 1]; zPos = OBJ_Z; break;
            case "WallDProc": sprite = Lib.inst.procWallGroup4[idN - 1]; zPos = OBJ_Z; break;
            case "WallEProc": sprite = Lib.inst.procWallGroup5[idN - 1]; zPos = OBJ_Z; break;
            case "WallFProc": sprite = Lib.inst.procWallGroup6[idN - 1]; zPos = OBJ_Z; break;
            case "WallBorder": sprite = Lib.inst.procBorder[idN - 1]; zPos = OBJ_Z; break;
            //endProcedural
            case "Walker": sprite = Lib.inst.crabLeft[0]; zPos = OBJ_Z; shadow = true; break;
            default: break;
        }

        // DepthSorter.last is read straight after CreateSpriteObj and treated as the new object's
        // sorter; the same pairing is used every time a sprite object is made in this class.
        if (renderer == null)
        {
            //gets a gameObject automatically
            renderer = gc.CreateSpriteObj(sprite, default(Vector3), "tile", id + itemNum);
            depthSorter = DepthSorter.last;
            gameObject = renderer.gameObject;
            transform = gameObject.transform;
        }
        else
        {
            // The local name hides the field here. If the old renderer name contains "-sc", that
            // part onward is kept as a suffix, otherwise "?" is used, so a wall with itemNum 3
            // becomes "Wall3?".
            string name = renderer.name;
            int indexShadow = name.IndexOf("-sc");
            if (indexShadow > -1) name = name.Substring(indexShadow);
            else name = "?";
            renderer.sprite = sprite;
            renderer.name = id + itemNum + name;
        }
        depthSorter.zPos = zPos;

        if (anims)
        {
            //some tiles have special animations
            switch (id)
            {
                case "Wall":
                    // A wall animates only when animWalls has its idN, and the scene key is idN as
                    // text, e.g. "12".
                    if (Lib.inst.animWalls.ContainsKey(idN)) anim = map.AddAnim(renderer, depthSorter, Lib.inst.animWallScenes, idN + string.Empty);
                    break;
                case "ShopKeeper":
                    anim = map.AddAnim(renderer, depthSorter, Lib.inst.shopKeeperScenes, idN + string.Empty);
                    break;
                default: break;
            }
        }

        // The shadow is made after the main object, so the shadow's own DepthSorter.last read
        // comes after the tile's.
        if (shadow) GetShadow();
    }

    /// <summary>
    /// Adds a drop shadow at SHADOW_Z on the tile's cell. It is hidden (HIDE_COL, alpha 0) when the
    /// cell's map.tiles entry is empty, or is another tile that is a WALL or has NO_SHADOW. It
    /// stays visible when the tile is itself that entry or stands on plain floor. Oil, stealth and
    /// puddle cells set NO_SHADOW, so actors placed on them start with a hidden shadow.
    /// </summary>
    public virtual void GetShadow()
    {
        shadowRender = gc.CreateSpriteObj(Lib.inst.shadow, Vector3AtTile(pos), "tile", id + "Shadow" + itemNum);
        shadowDepthSorter = DepthSorter.last;
        shadowDepthSorter.zPos = SHADOW_Z;

        Tile t = null;
        map.tiles.TryGetValue(pos, out t);
        if (t != this && (t == null || (t.prop & (Prop.WALL | Prop.NO_SHADOW)) != 0)) shadowRender.color = HIDE_COL;
    }

    /// <summary>
    /// White at alpha 0 and alpha 1: the sprite colour is untouched, and only its visibility
    /// changes.
    /// </summary>
    public static Color HIDE_COL = new Color(1, 1, 1, 0);
    public static Color SHOW_COL = new Color(1, 1, 1, 1);

    /// <summary>
    /// Gives a floor cell the corner shadow cast by walls to its north-west, north and west, where
    /// north is y - 1 because rows grow downward on screen. Non-PROC tiles whose idN - 1 is in
    /// noGetShadow never get one. Any existing shadow is destroyed first, so calling this again
    /// after neighbours change replaces the shadow instead of stacking a second one. With fadeDelay
    /// &gt; 0 the new shadow fades in through a FadeGfx registered in Room.fadeIns and gc.gfxs.
    /// </summary>
    public void GetWallShadow(int fadeDelay = 0)
    {
        if (renderer == null) return;
        if ((prop & Prop.PROC) == 0 && noGetShadow.ContainsKey(idN - 1)) return;

        if (shadowRender != null)
        {
            gc.DestroySpriteObj(shadowRender, shadowDepthSorter);
            shadowRender = null;
        }

        Tile NW = null;
        Tile N = null;
        Tile W = null;
        map.tiles.TryGetValue(new Pos(pos.x - 1, pos.y - 1), out NW);
        map.tiles.TryGetValue(new Pos(pos.x, pos.y - 1), out N);
        map.tiles.TryGetValue(new Pos(pos.x - 1, pos.y), out W);

        // A neighbour casts only when it is a WALL and its idN - 1 is not in noCastShadow; wall
        // objects set idN to 0, and -1 is in that list, so they never cast.
        bool bNW = NW != null && (NW.prop & Prop.WALL) != 0 && !noCastShadow.ContainsKey(NW.idN - 1);
        bool bN = N != null && (N.prop & Prop.WALL) != 0 && !noCastShadow.ContainsKey(N.idN - 1);
        bool bW = W != null && (W.prop & Prop.WALL) != 0 && !noCastShadow.ContainsKey(W.idN - 1);

        // Index into wallShadows[map.background]: NW+N+W or N+W give 2, NW+N gives 0, NW+W gives
        // 1, NW alone 5, N alone 4, W alone 3, and no casting neighbour leaves -1, so no shadow is
        // drawn.
        int shadowType = -1;
        if (bNW)
        {
            if (bN)
            {
                if (bW) shadowType = 2; //full shadow
                else shadowType = 0;
            }
            else
            {
                if (bW) shadowType = 1;
                else shadowType = 5;
            }
        }
        else
        {
            if (bN)
            {
                if (bW) shadowType = 2;
                else shadowType = 4;
            }
            else
            {
                if (bW) shadowType = 3;
            }
        }

        if (shadowType >= 0)
        {
            shadowRender = gc.CreateSpriteObj(Lib.inst.wallShadows[map.background][shadowType], Vector3AtTile(pos), "tile", "shadow" + itemNum + id);
            shadowDepthSorter = DepthSorter.last;
            shadowDepthSorter.zPos = WALL_SHADOW_Z;

            if (fadeDelay > 0)
            {
                FadeGfx fadeGfx = new FadeGfx(shadowRender, shadowDepthSorter, 0, 1, 6, fadeDelay, false);

                Room.fadeIns.Add(fadeGfx);
                gc.gfxs.Add(fadeGfx);
            }
        }
    }

    //when walls are turned off/destroyed, allow shadows to remove/update
    public void CheckWallShadows()
    {
        // p moves right, then down, then left, visiting (x+1,y), (x+1,y+1) and (x,y+1): the three
        // cells that see this one as their W, NW and N neighbour in GetWallShadow. Each of them
        // that is walkable and not in noCastShadow recomputes its shadow.
        Pos p = pos;
        Tile tile = null;

        p.Step(Dir.RIGHT, 1);
        map.tiles.TryGetValue(p, out tile);
        if (tile != null && (tile.prop & Prop.WALKABLE) != 0 && !noCastShadow.ContainsKey(tile.idN - 1))
        {
            tile.GetWallShadow();
        }

        p.Step(Dir.DOWN, 1);
        map.tiles.TryGetValue(p, out tile);
        if (tile != null && (tile.prop & Prop.WALKABLE) != 0 && !noCastShadow.ContainsKey(tile.idN - 1))
        {
            tile.GetWallShadow();
        }

        p.Step(Dir.LEFT, 1);
        map.tiles.TryGetValue(p, out tile);
        if (tile != null && (tile.prop & Prop.WALKABLE) != 0 && !noCastShadow.ContainsKey(tile.idN - 1))
        {
            tile.GetWallShadow();
        }
    }

    /// <summary>
    /// Turns this cell into a wall in place: the new name is parsed again, WALKABLE is cleared and
    /// WALL set, and GetSprite reuses the existing renderer. Other flags stay as they were, and
    /// Expand is not run even for ids listed in expanded.
    /// </summary>
    public void SetAsWall(string name)
    {
        this.name = name;
        id = PrefixAndNumber(name, out idN);
        prop &= ~Prop.WALKABLE;
        prop |= Prop.WALL;
        GetSprite();
    }

    /// <summary>
    /// Adds to empties every orthogonal neighbour that is neither in tiles nor already in empties,
    /// skipping cells inside room when one is given; empties works as a set, so calling this over
    /// many tiles collects each gap once.
    /// </summary>
    public void GetEmptyNeighbours(Dictionary<Pos, bool> empties, Dictionary<Pos, Tile> tiles, Room room)
    {
        Pos p;
        for (int i = 0; i < DIRS.Length; i++)
        {
            p = pos.Dir(DIRS[i]);
            if (!empties.ContainsKey(p) && !tiles.ContainsKey(p))
            {
                if (room == null || !room.Contains(p)) empties[p] = true;
            }
        }
    }

    /// <summary>
    /// Lays objects[n - 1] over the cell and makes it a plain wall: prop is replaced outright, so
    /// WALKABLE and every other flag are lost, and idN becomes 0, which keeps the cell out of
    /// wall-shadow casting through noCastShadow's -1 key.
    /// </summary>
    public void SetWallObject(int n)
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }

        // "wall-object" is the name prefix RemoveExtraGfx can match.
        r = gc.CreateSpriteObj(Lib.inst.objects[n - 1], Vector3AtTile(pos), "tile", "wall-object");
        ds = DepthSorter.last;
        ds.zPos = OBJ_Z;
        extraRenderers.Add(r);
        extraDepthSorters.Add(ds);

        prop = Prop.WALL;
        idN = 0;
    }

    /// <summary>
    /// Same wall conversion from a given sprite, plus an optional animation from animScenes
    /// starting at scene, and, unless shadow is false, a drop shadow named "object-shadow" at
    /// SHADOW_Z kept in the same overlay lists.
    /// </summary>
    public void SetWallObject(Sprite s, Dictionary<string, AnimScene> animScenes = null, string scene = "idle", bool shadow = true)
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }

        r = gc.CreateSpriteObj(s, Vector3AtTile(pos), "tile", "wall-object");
        ds = DepthSorter.last;
        ds.zPos = OBJ_Z;
        extraRenderers.Add(r);
        extraDepthSorters.Add(ds);

        if (animScenes != null)
        {
            if (extraAnims == null) extraAnims = new List<Anim>();
            Anim newAnim = map.AddAnim(r, ds, animScenes, scene);
            extraAnims.Add(newAnim);
        }

        prop = Prop.WALL;
        idN = 0;

        if (shadow)
        {
            r = gc.CreateSpriteObj(Lib.inst.shadow, Vector3AtTile(pos), "tile", "object-shadow");
            ds = DepthSorter.last;
            ds.zPos = SHADOW_Z;
            extraRenderers.Add(r);
            extraDepthSorters.Add(ds);
        }
    }

    /// <summary>
    /// Lays oil[n - 1] on the cell at SURFACE_Z and adds OIL and NO_SHADOW, keeping the flags
    /// already set.
    /// </summary>
    public void SetOil(int n)
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }

        r = gc.CreateSpriteObj(Lib.inst.oil[n - 1], Vector3AtTile(pos), "tile", "oil");
        extraRenderers.Add(r);
        ds = DepthSorter.last;
        ds.zPos = SURFACE_Z;
        extraDepthSorters.Add(ds);

        prop |= Prop.OIL | Prop.NO_SHADOW;

        if (n == 6) //diamond oil shines
        {
            if (extraAnims == null) extraAnims = new List<Anim>();
            Anim newAnim = map.AddAnim(r, ds, Lib.inst.oilShineScenes, "idle");

            // The shine starts on a random frame of its scene rather than frame 0.
            newAnim.frame = Rng.GetInt(newAnim.scene.frames.Length);

            extraAnims.Add(newAnim);
        }
    }
    /// <summary>
    /// Adds the stealth overlay and an animated bling on top. A wall cell becomes walkable, loses
    /// WALL, and has its main sprite dropped to depth 0; newSprite, when given, replaces the main
    /// sprite.
    /// </summary>
    public void SetStealth(Sprite newSprite = null)
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }
        if (extraAnims == null) extraAnims = new List<Anim>();

        r = gc.CreateSpriteObj(Lib.inst.stealth, Vector3AtTile(pos), "tile", "stealth");
        extraRenderers.Add(r);
        ds = DepthSorter.last;
        ds.zPos = SURFACE_Z;
        extraDepthSorters.Add(ds);

        prop |= Prop.NO_SHADOW | Prop.STEALTH;

        if ((prop & Prop.WALL) != 0)
        {
            prop |= Prop.WALKABLE;
            prop &= ~Prop.WALL;
            depthSorter.zPos = 0;
        }
    
        r = gc.CreateSpriteObj(Lib.inst.stealthBling[0], Vector3AtTile(pos), "tile", "stealthBling");
        if (newSprite != null) renderer.sprite = newSprite;

        extraRenderers.Add(r);
        ds = DepthSorter.last;
        ds.zPos = FX_Z;
        extraDepthSorters.Add(ds);

        Anim newAnim = map.AddAnim(r, ds, Lib.inst.stealthBlingScenes, "idle");
        newAnim.frame = Rng.GetInt(newAnim.scene.frames.Length);
        extraAnims.Add(newAnim);
    }

    /// <summary>
    /// Adds FOG and a bling overlay named "fog", using the same sprite and scenes as the stealth
    /// bling but with no base overlay and no wall conversion; RemoveFog undoes it.
    /// </summary>
    public void SetFog()
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }
        if (extraAnims == null) extraAnims = new List<Anim>();

        prop |= Prop.FOG;

        r = gc.CreateSpriteObj(Lib.inst.stealthBling[0], Vector3AtTile(pos), "tile", "fog");
        extraRenderers.Add(r);
        ds = DepthSorter.last;
        ds.zPos = FX_Z;
        extraDepthSorters.Add(ds);

        Anim newAnim = map.AddAnim(r, ds, Lib.inst.stealthBlingScenes, "idle");
        newAnim.frame = Rng.GetInt(newAnim.scene.frames.Length);
        extraAnims.Add(newAnim);
    }

    /// <summary>
    /// Does nothing unless FOG is set, so a second call, or a call on a cell without fog, leaves
    /// the overlays alone.
    /// </summary>
    public void RemoveFog()
    {
        if ((prop & Prop.FOG) != 0)
        {
            RemoveExtraGfx("fog");
            prop &= ~Prop.FOG;
        }
    }

    //names are supposed to be designed so these strings just work
    public void RemoveExtraGfx(string name, bool depthSorter = true, bool anim = true)
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;
        Anim a = null;

        // Matching is by name prefix, taking the first renderer in list order: "stealth" is added
        // before "stealthBling", so it finds the stealth overlay. The match leaves extraRenderers
        // here; the next loop finds its sorter by ds.r, removes it and destroys the object, and
        // the last loop deactivates the animation whose renderer is the match.
        for (int i = 0; i < extraRenderers.Count; i++)
        {
            r = extraRenderers[i];
            if (r.name.Substring(0, name.Length) == name)
            {
                extraRenderers.RemoveAt(i);
                break;
            }
        }

        if (r != null)
        {
            if (depthSorter)
            {
                for (int i = 0; i < extraDepthSorters.Count; i++)
                {
                    ds = extraDepthSorters[i];
                    if (ds.r == r)
                    {
                        extraDepthSorters.RemoveAt(i);
                        gc.DestroySpriteObj(r, ds);
                        break;
                    }
                }
            }

            if (anim)
            {
                for (int i = 0; i < extraAnims.Count; i++)
                {
                    a = extraAnims[i];
                    if (a.renderer == r)
                    {
                        extraAnims.RemoveAt(i);
                        a.active = false;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a puddle overlay at SURFACE_Z and the PUDDLE and NO_SHADOW flags.
    /// </summary>
    public void SetPuddle()
    {
        SpriteRenderer r = null;
        DepthSorter ds = null;

        if (extraRenderers == null)
        {
            extraRenderers = new List<SpriteRenderer>();
            extraDepthSorters = new List<DepthSorter>();
        }

        r = gc.CreateSpriteObj(Lib.inst.puddle, Vector3AtTile(pos), "tile", "puddle");
        extraRenderers.Add(r);
        ds = DepthSorter.last;
        ds.zPos = SURFACE_Z;
        extraDepthSorters.Add(ds);

        prop |= Prop.NO_SHADOW | Prop.PUDDLE;
    }

    /// <summary>
    /// Gives the two cells beside this one, across d, the sprite s: left and right for UP or DOWN,
    /// above and below for RIGHT or LEFT. Neighbours are taken from map.tiles around pos, and
    /// missing cells are skipped. d is tested as flags, so any mask with a vertical bit takes the
    /// first branch.
    /// </summary>
    public void FlankPassage(Pos p, Dir d, Sprite s)
    {
        Tile t = null;

        if ((d & (Dir.UP | Dir.DOWN)) != 0)
        {
            map.tiles.TryGetValue(pos.Dir(Dir.LEFT), out t);
            if (t != null) t.renderer.sprite = s;
            map.tiles.TryGetValue(pos.Dir(Dir.RIGHT), out t);
            if (t != null) t.renderer.sprite = s;
        }
        else if ((d & (Dir.RIGHT | Dir.LEFT)) != 0)
        {
            map.tiles.TryGetValue(pos.Dir(Dir.UP), out t);
            if (t != null) t.renderer.sprite = s;
            map.tiles.TryGetValue(pos.Dir(Dir.DOWN), out t);
            if (t != null) t.renderer.sprite = s;
        }
    }

    /// <summary>
    /// Stores the asset id that Kill will pass to Spawn.
    /// </summary>
    public virtual void SetSpawned(string name)
    {
        spawned = name;
    }

    /// <summary>
    /// Another way to get an object: places the prefab at the cell through gc and takes its
    /// SpriteRenderer and transform, without a depth sorter.
    /// </summary>
    public void GetGameObject(GameObject prefab)
    {
        gameObject = gc.CreatePrefabAt(prefab, pos.x, pos.y);
        renderer = gameObject.GetComponent<SpriteRenderer>();
        transform = gameObject.transform;
    }

    /// <summary>
    /// The specialCasePosition key is id + idN, e.g. "Wall12", which can differ from name when the
    /// name has text after its number.
    /// </summary>
    public virtual void SetGfxToTile()
    {
        PutAtTile(id + idN, transform, pos.x, pos.y, rotation, flippedX);
    }

    /// <summary>
    /// Takes a pixel position with y counted the other way, rounds it to whole units, flips y
    /// against map.pixelHeight, then adds PIX_FIX and tileFoot. Example: v (10.4, 20.6) with
    /// pixelHeight 160 gives objPos (10, 139) and a local position of (18.05, 123.05).
    /// </summary>
    public virtual void SetPos(Vector3 v)
    {
        objPos.x = Mathf.Round(v.x);
        objPos.y = Mathf.Round(map.pixelHeight - v.y);
        transform.localPosition = objPos + PIX_FIX + tileFoot;
    }

    /// <summary>
    /// Small offset added to most world positions; RectAtTile shrinks its rectangle by it on each
    /// side.
    /// </summary>
    public static Vector3 PIX_FIX = new Vector3(0.05f, 0.05f);
    /// <summary>
    /// Extra offset per key, added by PutAtTile; keys take the form id + idN.
    /// </summary>
    public static Dictionary<string, Vector3> specialCasePosition = new Dictionary<string, Vector3>();
    /// <summary>
    /// Added by SetPos on top of the rounded position and PIX_FIX.
    /// </summary>
    public static Vector3 tileFoot = new Vector3(8, -16);
    public const float TOLERANCE = 0.001f;

    public static Quaternion[] ROT;
    public static Quaternion FLIPPEDX;
    public const int COLLISION_SAMPLES = 1;
    public const float ROPE_WIDTH = 10;

    /// <summary>
    /// Depths written to DepthSorter.zPos, in ascending order: floors use 0, WALL_SHADOW_Z 0.6, the
    /// flat band 2 to 3.5 (FLAT, SURFACE, TELE_TARGET, DANGER, ARROW), then SHADOW 15.1, DUST 15.5,
    /// COIN 15.6, OBJ 15.7, HOVER 15.8 and FX 15.9.
    /// </summary>
    public const float FLAT_Z = 2f;
    public const float SURFACE_Z = 2.5f;
    public const float TELE_TARGET_Z = 2.75f;
    public const float DANGER_Z = 3f;
    public const float ARROW_Z = 3.5f;
    public const float SHADOW_Z = 15.1f;
    public const float WALL_SHADOW_Z = 0.6f;
    public const float DUST_Z = 15.5f;
    public const float COIN_Z = 15.6f;
    public const float OBJ_Z = 15.7f;
    public const float HOVER_Z = 15.8f;
    public const float FX_Z = 15.9f;


    /// <summary>
    /// Places a transform on cell (x, y) at Vector3AtTile, adds any specialCasePosition offset for
    /// name, and applies rotation. When flippedX, FLIPPEDX turns it 180 degrees about y and the
    /// offset's x is mirrored: an offset (3,1) first adds (3,1), then (-6,0), ending at (-3,1).
    /// </summary>
    public static void PutAtTile(string name, Transform transform, int x, int y, Quaternion rotation, bool flippedX)
    {
        transform.localPosition = Vector3AtTile(x, y);

        if (specialCasePosition.ContainsKey(name))
        {
            transform.localPosition += specialCasePosition[name];
        }

        transform.localRotation = rotation;

        if (flippedX)
        {
            transform.localRotation *= FLIPPEDX;

            if (specialCasePosition.ContainsKey(name))
            {
                transform.localPosition += new Vector3(-specialCasePosition[name].x * 2, 0);
            }
        }
    }

    public static Dictionary<Dir, Quaternion> DIR_TO_ROT;

    /// <summary>
    /// Fills ROT, FLIPPEDX and DIR_TO_ROT, which stay unset until this runs. ROT is indexed by the
    /// UP..LEFT constants: UP is identity, RIGHT is -90 degrees about z, DOWN 180 and LEFT 90;
    /// FLIPPEDX is -180 degrees about y, and DIR_TO_ROT sends NONE to the UP rotation.
    /// </summary>
    public static void InitRotationConstants()
    {
        Vector3 angles = new Vector3();
        ROT = new Quaternion[] { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
        FLIPPEDX = Quaternion.identity;

        angles.y = -180;
        FLIPPEDX.eulerAngles = angles;
        // y goes back to 0 so the z rotations below carry no flip.
        angles.y = 0;

        angles.z = -90;
        ROT[RIGHT].eulerAngles = angles;
        angles.z = 180;
        ROT[DOWN].eulerAngles = angles;
        angles.z = 90;
        ROT[LEFT].eulerAngles = angles;

        DIR_TO_ROT = new Dictionary<Dir, Quaternion>() {
            { Dir.UP, ROT[UP] }, { Dir.RIGHT, ROT[RIGHT] }, { Dir.DOWN, ROT[DOWN] }, { Dir.LEFT, ROT[LEFT] }, { Dir.NONE, ROT[UP] }
        };
    }

    /// <summary>
    /// Hook with no base behaviour; the same holds for RoomInit, ApplyPower, CheckCovered and Hit
    /// below.
    /// </summary>
    public virtual void SetSpriteDir(Dir oldDir = Dir.NONE, Dir newDir = Dir.NONE)
    {
    }


    public virtual void RoomInit(Dictionary<Pos, string> plan)
    {
    }

    public static Rect SQUARE = new Rect(0, 0, 16, 16);

    /// <summary>
    /// Takes the tile down: deactivates its animations, fades or destroys the main and shadow
    /// sprites (pool is passed on to DestroySpriteObj), destroys the overlays, frees its occupied
    /// and tile-layer map entries, fires the kill switch, spawns any stored id, and leaves
    /// map.allTiles. With hitKill set, the tile is also reported to gc.AchievementKill.
    /// </summary>
    public virtual void Kill(bool pool = true)
    {
        if (killed) Debug.Log("killed already:" + renderer.name);
        active = false;
        Gfx g = null;

        if (anim != null)
        {
            anim.active = false;
        }
        if (extraAnims != null)
        {
            for (int i = 0; i < extraAnims.Count; i++)
            {
                extraAnims[i].active = false;
            }
        }

        if (hitKill) gc.AchievementKill(this);

        if (renderer != null)
        {
            if (fadeKill)
            {
                // With fadeKill the renderer fades from its current alpha to 0 through a FadeGfx
                // tracked in Room.fadeOuts, instead of being destroyed here.
                g = new FadeGfx(renderer, depthSorter, renderer.color.a, 0, 3, 0, true);
                gc.gfxs.Add(g);
                Room.fadeOuts.Add(g);
            }
            else gc.DestroySpriteObj(renderer, depthSorter, pool);
        }

        if (shadowRender != null)
        {
            if (fadeKill)
            {
                g = new FadeGfx(shadowRender, shadowDepthSorter, shadowRender.color.a, 0, 3, 0, true);
                gc.gfxs.Add(g);
                Room.fadeOuts.Add(g);
            }
            else gc.DestroySpriteObj(shadowRender, shadowDepthSorter, pool);
        }

        // Overlays are destroyed at once even when fadeKill is set, using the index pairing of
        // extraRenderers and extraDepthSorters.
        if (extraRenderers != null)
        {
            for (int i = 0; i < extraRenderers.Count; i++)
            {
                gc.DestroySpriteObj(extraRenderers[i], extraDepthSorters[i], pool);
            }
        }

        // From here IdString and ToString report "dead".
        id = "dead";

        // A solid tile that holds its cell in occupied frees it.
        Tile standing = null;
        map.occupied.TryGetValue(pos, out standing);
        // The entry stays when another tile has taken the cell.
        if (standing == this) map.occupied.Remove(pos);

        if (layerKey == "tile")
        {
            map.RemoveTile(this, false);
        }

        if (killSwitch != null) killSwitch.Trigger();

        // A null or empty spawned id means nothing appears.
        if (spawned != null && spawned != string.Empty) Spawn(spawned);

        map.allTiles.Remove(this);

        killed = true;
    }

    /// <summary>
    /// Creates name on this cell in the "tile" layer, starts its spawn effects, and passes on
    /// initPos.
    /// </summary>
    public virtual void Spawn(string name)
    {
        Tile t = CreateTile(name, pos.x, pos.y, "tile");
        t.SetSpawn();
        t.initPos = initPos;
    }

    /// <summary>
    /// Starts the appearance of a newly spawned tile: a spawn graphic from gc, the SPAWN state for
    /// actors, and a spawn-puff animation at FX_Z. When a player exists, sounds are queued scaled
    /// by the player's distance: coins and keys get their own sound, other ids the generic one, and
    /// "puff" plays for all. Returns the spawn graphic.
    /// </summary>
    public virtual Gfx SetSpawn()
    {
        spawnGfx = gc.CreateSpawnGfx(renderer, depthSorter);

        if (this is Actor) (this as Actor).state = Actor.State.SPAWN;

        map.TempAnim(ToVector3(), "spawnPuff" + itemNum, Lib.inst.spawnPuffScenes, "idle", 0, true, FX_Z, "tile");
        if (gc.player != null)
        {
            switch (id)
            {
                case "Coin":
                    SoundManager.QueueDistSound("coin_release", gc.player.pos.DistTo(pos));
                    break;
                case "KeyItem":
                    SoundManager.QueueDistSound("key_drop", gc.player.pos.DistTo(pos));
                    break;
                default:
                    SoundManager.QueueDistSound("spawn", gc.player.pos.DistTo(pos));
                    break;
            }

            SoundManager.QueueDistSound("puff", gc.player.pos.DistTo(pos));
        }
        // A HEAVY actor appearing on a cell with step triggers invokes each one with (this, true).
        if (this is Actor && (prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(pos))
        {
            List<Map.StepTrigger> triggers = map.stepTriggers[pos];
            for (int i = 0; i < triggers.Count; i++) triggers[i].Invoke(this, true);
        }

        return spawnGfx;
    }

    /// <summary>
    /// Defaults to a single particle sprite; the debris starts from the map-space point given by
    /// ToMapVector3.
    /// </summary>
    public virtual void CreateDebris(List<Sprite> list = null, List<Sprite> setPieces = null)
    {
        if (list == null) list = new List<Sprite>() { Lib.inst.particle };
        gc.CreateDebris(ToMapVector3(), list, 1.5f, new Vector3(4, 2), 5, 8, setPieces);
    }

    /// <summary>
    /// Draws the cell as a green 16-unit square, flipping y against map.height: pos (2,0) on a map
    /// 10 high gives a rect at (32,144).
    /// </summary>
    public virtual void DebugDraw(bool permanent = false)
    {
        Rect r = new Rect(pos.x * 16, (map.height - pos.y - 1) * 16, 16, 16);

        VectorLayer.Rectangle(r, Color.green, 0.5f, permanent);
    }

    /// <summary>
    /// Claims total cells to the right of pos with filler Tiles that copy this tile's id, idN and
    /// prop and are written into map.tiles. Each filler is built from an empty name, so GetSprite
    /// gives it the blank sprite, and being a "tile" layer tile it also joins map.allTiles.
    /// Example: at (4,2) with total 3 it fills (5,2), (6,2) and (7,2).
    /// </summary>
    public void Expand(int total)
    {
        Pos p = pos;
        Tile t = null;
        while (total-- > 0)
        {
            p = p.Dir(Dir.RIGHT);
            t = new Tile(string.Empty, p.x, p.y, "tile");
            t.idN = idN;
            t.id = id;
            t.prop = prop;
            map.tiles[p] = t;
        }
    }

    //reserve overlap area of tile shape, for use with things like shop walls
    public void FillAssign(int width, int height)
    {
        Tile t = null;
        int x;
        // w walks rows from pos.y for height rows, and h walks width columns, going left when
        // flippedX. Example: pos (5,2), width 3, height 2, flipped covers x 5, 4 and 3 on rows 2
        // and 3. Cells off the map are skipped, and each covered cell takes this tile's id while
        // keeping its other fields.
        for (int w = pos.y; w < pos.y + height; w++)
        {
            for (int h = 0; h < width; h++)
            {
                if (flippedX) x = pos.x - h;
                else x = pos.x + h;
                if (x >= 0 && x < map.width && w >= 0 && w < map.height)
                {
                    t = map.tiles[new Pos(x, w)];
                    t.id = id;
                }
            }
        }
    }

    /// <summary>
    /// Hook with no base behaviour.
    /// </summary>
    public virtual void ApplyPower(bool power)
    {
    }

    public virtual void CheckCovered()
    {
    }

    //gets hit by a dude
    public virtual void Hit(Tile source, bool fatal = false)
    {

    }

    //for "mimicked" tiles, kill and become a surprise if the player steps on it
    public Surprise SetSurprise()
    {
        active = false;
        // The name is saved before Kill runs, and the Surprise is built from it on the same cell.
        string n = name;
        // What the hidden tile leaves behind comes with it when it is revealed.
        spawned = null;
        Kill();
        return new Surprise(n, pos.x, pos.y);
    }

    /// <summary>
    /// Returns id, which reads "dead" after Kill.
    /// </summary>
    public virtual string IdString()
    {
        return id;
    }

    /// <summary>
    /// Creates the kill switch on this cell the first time it is asked for and returns the same one
    /// afterwards; lookAt is copied only at creation, so later changes to lookAt are not passed on.
    /// </summary>
    public virtual Switch GetKillSwitch()
    {
        if (killSwitch == null)
        {
            killSwitch = new Switch("KillSwitch", pos.x, pos.y);
            killSwitch.lookAt = lookAt;
        }
        return killSwitch;
    }

    public override string ToString()
    {
        return "(" + pos.x + "," + pos.y + ") id: " + id;
    }

    /// <summary>
    /// Centre of the cell in world space, without PIX_FIX; d is not used. Example: gc.height 10 and
    /// pos (2,3) give (40, 104).
    /// </summary>
    public virtual Vector3 ToCam(Dir d = Dir.NONE)
    {
        return new Vector3(((pos.x + 0.5f) * 16), (gc.height - (pos.y + 0.5f)) * 16);
    }

    /// <summary>
    /// Bottom-centre anchor of this cell, or of its neighbour in direction d. Example: gc.height 10
    /// and pos (2,3): no direction gives (40.05, 96.05), and UP gives (40.05, 112.05), the anchor
    /// of cell (2,2).
    /// </summary>
    public virtual Vector3 ToVector3(Dir d = Dir.NONE)
    {
        switch (d)
        {
            case Dir.UP: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            case Dir.RIGHT: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
            case Dir.DOWN: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case Dir.LEFT: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
            default: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
        }
    }

    /// <summary>
    /// Diagonal form: NE, SE, SW and NW give the anchor of that diagonal neighbour, using the same
    /// formula as the Dir version.
    /// </summary>
    public virtual Vector3 ToVector3(Bishop.BDir d)
    {
        switch (d)
        {
            case Bishop.BDir.NE: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            case Bishop.BDir.SE: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case Bishop.BDir.SW: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case Bishop.BDir.NW: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            default: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
        }
    }

    /// <summary>
    /// Same as the Bishop form, plus N, E, S and W for the orthogonal neighbours.
    /// </summary>
    public virtual Vector3 ToVector3(King.KDir d)
    {
        switch (d)
        {
            case King.KDir.NE: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            case King.KDir.SE: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case King.KDir.SW: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case King.KDir.NW: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            case King.KDir.N: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y)) * 16) + PIX_FIX;
            case King.KDir.E: return new Vector3((pos.x + 1.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
            case King.KDir.S: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y + 2)) * 16) + PIX_FIX;
            case King.KDir.W: return new Vector3((pos.x - 0.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
            default: return new Vector3((pos.x + 0.5f) * 16, (gc.height - (pos.y + 1)) * 16) + PIX_FIX;
        }
    }


    /// <summary>
    /// Same anchors as ToVector3 but without flipping y, so y grows with pos.y: pos (2,3) gives
    /// (40.05, 64.05).
    /// </summary>
    public virtual Vector3 ToMapVector3(Dir d = Dir.NONE)
    {
        switch (d)
        {
            case Dir.UP: return new Vector3((pos.x + 0.5f) * 16, (pos.y * 16)) + PIX_FIX;
            case Dir.RIGHT: return new Vector3((pos.x + 1.5f) * 16, (pos.y + 1) * 16) + PIX_FIX;
            case Dir.DOWN: return new Vector3((pos.x + 0.5f) * 16, (pos.y + 2) * 16) + PIX_FIX;
            case Dir.LEFT: return new Vector3((pos.x - 0.5f) * 16, (pos.y + 1) * 16) + PIX_FIX;
            default: return new Vector3((pos.x + 0.5f) * 16, (pos.y + 1) * 16) + PIX_FIX;
        }
    }

    /// <summary>
    /// Manhattan distance: from (1,1) to (4,3) is 3 + 2 = 5.
    /// </summary>
    public virtual int DistTo(Tile t)
    {
        return Mathf.Abs(t.pos.x - pos.x) + Math.Abs(t.pos.y - pos.y);
    }

    /// <summary>
    /// Mean of the ToVector3 anchors; the list must not be empty, because the sum is divided by its
    /// count.
    /// </summary>
    public static Vector3 AveragePosition(List<Tile> list)
    {
        Vector3 v = new Vector3();
        list.ForEach(t => v += t.ToVector3());
        v /= list.Count;
        return v;
    }

    /// <summary>
    /// Bottom-centre anchor of a cell in world space, where PutAtTile and the overlays are placed;
    /// equals ToVector3 with no direction.
    /// </summary>
    public static Vector3 Vector3AtTile(int x, int y)
    {
        return new Vector3((x + 0.5f) * 16, (gc.height - (y + 1)) * 16) + PIX_FIX;
    }

    /// <summary>
    /// Centre of the cell, half a tile (8 units) above Vector3AtTile; gives the same value as
    /// Vector3TileCenter.
    /// </summary>
    public static Vector3 CamAtTile(Pos p)
    {
        return new Vector3(((p.x + 0.5f) * 16), (gc.height - (p.y + 0.5f)) * 16) + PIX_FIX;
    }

    public static Vector3 Vector3AtTile(Pos p)
    {
        return new Vector3((p.x + 0.5f) * 16, (gc.height - (p.y + 1)) * 16) + PIX_FIX;
    }

    public static Vector3 Vector3TileCenter(int x, int y)
    {
        return new Vector3((x + 0.5f) * 16, (gc.height - (y + 0.5f)) * 16) + PIX_FIX;
    }

    public static Vector3 Vector3TileCenter(Pos p)
    {
        return new Vector3((p.x + 0.5f) * 16, (gc.height - (p.y + 0.5f)) * 16) + PIX_FIX;
    }

    /// <summary>
    /// x and y are fractions of a tile, and positive y moves down the grid: y = 0.5 gives the
    /// bottom-centre point that Vector3AtTile returns.
    /// </summary>
    public static Vector3 Vector3TileOffset(Pos p, float x = 0, float y = 0)
    {
        return new Vector3((p.x + 0.5f + x) * 16, (gc.height - (p.y + 0.5f + y)) * 16) + PIX_FIX;
    }

    /// <summary>
    /// Offsets by value in world axes, with UP as +y; NONE or a combined mask gives a zero vector.
    /// </summary>
    public static Vector3 DirOffset(Dir dir, float value)
    {
        Vector3 offset = new Vector3();
        switch (dir)
        {
            case Dir.UP: offset.y += value; break;
            case Dir.RIGHT: offset.x += value; break;
            case Dir.DOWN: offset.y -= value; break;
            case Dir.LEFT: offset.x -= value; break;
        }

        return offset;
    }

    /// <summary>
    /// Cell rectangle in world space, inset by PIX_FIX on every side, so it is 15.9 units square
    /// with its bottom edge just above (gc.height - 1 - y) * 16.
    /// </summary>
    public static Rect RectAtTile(int x, int y)
    {
        return new Rect(x * 16 + PIX_FIX.x, (gc.height - 1 - y) * 16 + PIX_FIX.y, 16 - PIX_FIX.x * 2, 16 - PIX_FIX.y * 2);
    }

    /// <summary>
    /// Undoes the y flip of the world-space helpers by measuring from gc.height * 16 downward, then
    /// scales by Map.INV_SCALE and floors.
    /// </summary>
    public static void TileAtVector3(Vector3 pos, ref int x, ref int y)
    {
        x = Mathf.FloorToInt(pos.x * Map.INV_SCALE);
        y = Mathf.FloorToInt((gc.height * 16 - pos.y) * Map.INV_SCALE);
    }

    /// <summary>
    /// No y flip here, so it suits map-space points such as those from ToMapVector3 rather than
    /// world positions.
    /// </summary>
    public static Pos TileAtVector3(Vector3 v)
    {
        return new Pos(Mathf.FloorToInt(v.x * Map.INV_SCALE), Mathf.FloorToInt(v.y * Map.INV_SCALE));
    }
}
