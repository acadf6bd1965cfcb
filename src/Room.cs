/*
 * Builds each procedurally generated room of a run on the shared tile map, and holds the
 * difficulty state that carries over from room to room. Create resets that static state when
 * called with no direction, sizes the room, and runs the constructor. The constructor removes the
 * room the player has left, lays border and floor tiles, and opens gates. It then plans the
 * interior as a map from Pos to string before turning that plan into walls, holes and entities.
 * IncrementRoom must run between rooms to raise the weights and ratios that the next constructor
 * reads. After each Create, the rooms list holds at most two rooms: the current one and the new
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instance fields describe one room's rectangle and tiles; the static fields are run-wide and are
/// read and written by every constructor call.
/// </summary>
public class Room {

    /// <summary>
    /// Both must be assigned before Create runs, since the constructor reads gc.gfxs and
    /// map.allTiles.
    /// </summary>
    public static GameController gc;
    public static Map map;

    /// <summary>
    /// A single bit within RANGE_MASK: the first room gets 1, the second 2, and later rooms the bit
    /// not in idsUsed. Tiles OR this into their roomId, so a shared border tile can carry two bits.
    /// </summary>
    public int id;
    public int x;
    public int y;
    public int width;
    public int height;
    /// <summary>
    /// Includes border tiles that already existed and were shared with the previous room, not only
    /// tiles this room created.
    /// </summary>
    public Dictionary<Pos, Tile> roomTiles;
    /// <summary>
    /// Set only when this room takes the shop gate; closet.Create is called at the end of the
    /// constructor.
    /// </summary>
    public Closet closet;

    public static int roomCount;
    /// <summary>
    /// Bits of the rooms still on the map; the constructor derives the new id and the bit to remove
    /// from it.
    /// </summary>
    public static int idsUsed;
    /// <summary>
    /// Set by every IncrementRoom and cleared by the next constructor, so each new room after an
    /// increment gets a loot roll.
    /// </summary>
    public static bool bling;

    /// <summary>
    /// Run-wide weights indexed in parallel with THREATS, UTILS and LOOT. They are copied with
    /// negatives clamped to zero before each room, so per-room decay never changes them.
    /// </summary>
    public static float[] threatWeights;
    public static float[] utilWeights;
    public static float[] lootWeights;
    /// <summary>
    /// Fractions of free cells that become walls, threats and utilities. threatTotal is the share
    /// of enabled threat types kept for a room.
    /// </summary>
    public static float wallRatio;
    public static float threatRatio;
    public static float threatTotal;
    public static float utilRatio;

    /// <summary>
    /// Create rebuilds the list for a new run. From the third room on, the constructor clears it
    /// down to the current room before the new one is added.
    /// </summary>
    public static List<Room> rooms;
    /// <summary>
    /// RiseGfx effects added by AddToSpawns. The next constructor deactivates them and removes
    /// every inactive gfx from gc.gfxs.
    /// </summary>
    public static List<Gfx> fadeIns;
    public static List<Gfx> fadeOuts;

    /// <summary>
    /// Set every SHOP_INTERVAL rooms and cleared once a shop closet is placed, so the shop gate
    /// appears in the next room built.
    /// </summary>
    public static bool shoppingTime;

    /// <summary>
    /// Raised by IncrementRoom up to WEAPON_DROP_MAX and reset by Create; nothing in this class
    /// reads it.
    /// </summary>
    public static float weaponDrop;

    public const int INIT_WIDTH = 9;
    public const int INIT_HEIGHT = 11;
    public const int MAX_WIDTH = 16;
    public const int MAX_HEIGHT = 18;
    public const int MAX_BOUNCE = 3;
    /// <summary>
    /// Three bits, enough for the ids 1, 2 and 4 handed out in turn.
    /// </summary>
    public const int RANGE_MASK = 7;

    public const float WALL_RATIO_INIT = 0.2f;
    public const float WALL_RATIO_INC = 0.005f;
    public const float WALL_RATIO_MAX = 0.3f;
    public const float BREAK_WALL_RATIO = 0.1f;
    public const float THREAT_RATIO_INIT = 0.18f;
    public const float THREAT_RATIO_INC = 0.005f;
    public const float THREAT_RATIO_MAX = 0.3f;
    public const float THREAT_TOTAL_INIT = 0.8f;
    public const float THREAT_TOTAL_DEC = 0.02f;
    public const float THREAT_TOTAL_MIN = 0.6f;
    public const float UTIL_RATIO_INIT = 0.12f;
    public const float UTIL_RATIO_INC = 0.005f;
    public const float UTIL_RATIO_MAX = 0.15f;

    public const float WEAPON_DROP_INIT = 0f;
    public const float WEAPON_DROP_INC = 0.1f;
    public const float WEAPON_DROP_MAX = 1f;

    public const int SHOP_WIDTH = 7;
    public const int SHOP_HEIGHT = 7;
    /// <summary>
    /// With roomCount values 4, 8, 12 and so on, IncrementRoom sets shoppingTime.
    /// </summary>
    public const int SHOP_INTERVAL = 4;

    /// <summary>
    /// IncrementRoom adds 1 per room, and a threat can be picked only once its weight is above
    /// zero. Slime starts enabled, while Mokujin at -10 needs eleven increments.
    /// </summary>
    public static float[] THREAT_WEIGHT_INIT = { 2, 1, 0, 0, -1, -2, -3, -4, -5, -5, -6, -7, -8, -11, -4, -10, -9, -12, 0, -13, -8, -10 };
    public static float[] UTIL_WEIGHT_INIT = { 2, -2, -3 };
    /// <summary>
    /// IncrementRoom skips index 0, so Coin stays at 1 while the other loot weights climb by 1 per
    /// room. Chest at -3 turns positive after four rooms.
    /// </summary>
    public static float[] LOOT_WEIGHT_INIT = { 1, 0, -2, -2, -3, -4, -5, -6, -7 };

    /// <summary>
    /// Subtracted from a threat's per-room weight each time it is picked. Threats with a nonzero
    /// decay count as powerful in the subset step.
    /// </summary>
    public static float[] THREAT_WEIGHT_DECAY = { 0, 0, 0, 0, 0, 1, 0, 0, 1.5f, 1.5f, 1.5f, 1f, 1f, 1.5f, 1f, 1f, 1f, 1f, 0, 1f, 1f, 1f };
    public static float[] UTIL_WEIGHT_DECAY = {0, 0.5f, 1f };

    /// <summary>
    /// Per-room pick cap for each threat, where 0 means no cap. GetItem zeroes the weight once the
    /// count reaches the cap.
    /// </summary>
    public static int[] THREAT_MAX = {0, 0, 0, 0, 0, 4, 0, 0, 2, 2, 2, 2, 2, 0, 0, 3, 4, 4, 0, 4, 2, 3 };

    public static string[] THREATS = { "Slime", "Turner", "Skeleton", "Flame", "TurnerTough", "TurnerPush", "Hopper", "Bishop", "Spawner", "Turret", "Ghost", "Snake", "SkeletonPush", "BreakableTrap", "Splitter", "Mokujin", "King", "TurnerTougher", "Walker", "Puddler", "Shroomer", "SkeletonBomb" };
    public static string[] UTILS = { "Breakable", "Bomb", "Fighter" };
    public static string[] LOOT = { "Coin", "BreakableLoot", "Runner", "Villager", "Chest", "Mimic", "SplitterGold", "TurnerGold", "SkeletonGold" };

    /// <summary>
    /// Only these names may be rolled as the contents of a Spawner or BreakableTrap; RollSpawn
    /// rerolls until it gets one.
    /// </summary>
    public static Dictionary<string, bool> SPAWNER_LEGAL = new Dictionary<string, bool> {
        { "Slime", true },{ "Turner", true },{ "Skeleton", true },
        { "TurnerTough", true }, { "TurnerPush", true }, { "SkeletonPush", true },
        { "Ghost", true },{ "Hopper", true },  {"Bishop", true }
    };

    /// <summary>
    /// These items are planted on a wall cell from wallList instead of on a free floor cell.
    /// </summary>
    public static Dictionary<string, bool> WALL_ENTITY = new Dictionary<string, bool> { { "Chest", true }, { "Turret", true } };

    public static string[] MERCH = { "Axe", "Bow", "Daggers", "Hammer", "Spear", "ShieldShop", "ShieldWoodShop", "BowBomb" };

    /// <summary>
    /// Keyed by group index 0 to 5. The picked index becomes the number in the wall tile name, so
    /// each array's length sets how many variants that group can use.
    /// </summary>
    public static Dictionary<int, float[]> WALL_WEIGHTS = new Dictionary<int, float[]> {
        { 0, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2, 2 }},
        { 1, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2, 2 }},
        { 2, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2, 2, 2 }},
        { 3, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2, 2 }},
        { 4, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2, 2, 2 }},
        { 5, new float[] { 0f, 1, 1, 1f, 1, 2, 2, 2 }}
    };

    /// <summary>
    /// The same scheme for floor tiles. Index 0 carries weight 0, and indices 1 and 2 dominate the
    /// picks.
    /// </summary>
    public static Dictionary<int, float[]> FLOOR_WEIGHTS = new Dictionary<int, float[]> {
        { 0, new float[] { 0f, 20, 17, 1f, 2, 2, 2, 1 }},
        { 1, new float[] { 0f, 20, 17, 1f, 2, 2, 2, 1 }},
        { 2, new float[] { 0f, 20, 17, 1f, 2, 2, 2, 1 }},
        { 3, new float[] { 0f, 20, 17, 1f, 2, 2, 2, 1 }},
        { 4, new float[] { 0f, 20, 17, 1f, 1, 2, 2, 2 }},
        { 5, new float[] { 0f, 20, 17, 1f, 1, 2, 2, 2 }}
    };

    public static string[] GROUP_NAMES = { "A", "B", "C", "D", "E", "F" };

    /// <summary>
    /// Plan marker for cells on the carved paths and around the junction. GetFree keeps them out of
    /// the plantable list, and pasting leaves them as plain floor.
    /// </summary>
    public const string RESERVED = "X";
    public static string lastPlant = null;

    /// <summary>
    /// Builds the room on the shared tiles dictionary. player is used to find which old room's tile
    /// the player stands on, entrance is the gate tile this room grows from, and dir is NONE only
    /// for the first room of a run.
    /// </summary>
    public Room(Pos player, Pos entrance, int width, int height, Dictionary<Pos, Tile> tiles, Tile.Dir dir = Tile.Dir.NONE, Room current = null) {

        this.width = width;
        this.height = height;
        Tile t = null;
        Pos p = new Pos();
        roomTiles = new Dictionary<Pos, Tile>();
        int floodIds = 0;
        int invert = 0;
        bool began = false;
        // Clears the rise effects of the previous room before starting new ones. The list is
        // walked from the end so RemoveAt does not shift unvisited entries.
        if (fadeIns.Count > 0 || fadeOuts.Count > 0) {
            fadeIns.ForEach(f => f.active = false);
            fadeOuts.ForEach(f => f.active = false);
            fadeIns.Clear();
            fadeOuts.Clear();
            for (int i = gc.gfxs.Count - 1; i > -1; --i) {
                if (!gc.gfxs[i].active) {
                    gc.gfxs[i].Kill(true);
                    gc.gfxs.RemoveAt(i);
                }
            }
        }

        // The first room is always bit 1 and the second bit 2, because rooms holds only the first
        // room at that point.
        if (dir == Tile.Dir.NONE) {
            id = 1;
            idsUsed |= id;
        }
        else if (rooms.Count == 1) {
            id = 2;
            idsUsed |= id;
        }
        else {
            // Example: with idsUsed 3 the new id is 4. If the player's tile has roomId 2, then
            // idsUsed becomes 6 and invert becomes 1, marking room 1 for removal.
            id = ~idsUsed & RANGE_MASK;
            tiles.TryGetValue(player, out t);
            if (t != null) {
                floodIds |= t.roomId;
            }
            else {
                Debug.Log("player floor tile not found:" + player);
            }
            idsUsed = floodIds | id;
            invert = RANGE_MASK & ~idsUsed;
        }

        // The first room is centred on the origin: width 9 gives x = -4, so it spans columns -4 to
        // 4.
        if (dir == Tile.Dir.NONE) {
            x = -width / 2;
            y = -height / 2;
        }
        else {
            began = true;
            switch (dir) {
                case Tile.Dir.UP:
                    // The entrance lies on the new room's far edge from the growth direction. For
                    // UP, y + height - 1 equals entrance.y. With width 9 and offset 0, x =
                    // entrance.x - 7, which puts the entrance in column 7, one column inside the
                    // corner.
                    x = entrance.x - (width - 2) + Rng.GetInt(width - 2);
                    y = entrance.y - (height - 1);
                    break;
                case Tile.Dir.RIGHT:
                    x = entrance.x;
                    y = entrance.y - (height - 2) + Rng.GetInt(height - 2);
                    break;
                case Tile.Dir.DOWN:
                    x = entrance.x - (width - 2) + Rng.GetInt(width - 2);
                    y = entrance.y;
                    break;
                case Tile.Dir.LEFT:
                    x = entrance.x - (width - 1);
                    y = entrance.y - (height - 2) + Rng.GetInt(height - 2);
                    break;
            }
            // Only from the third room on: tiles whose roomId is exactly the invert bit belonged
            // only to the left room and are killed, while shared tiles just lose that bit.
            if (rooms.Count > 1) {
                rooms.Clear();
                rooms.Add(current);
                Dictionary<Pos, bool> killedTiles = new Dictionary<Pos, bool>();
                List<Tile> oldTiles = new List<Tile>(tiles.Values);
                for (int i = 0; i < oldTiles.Count; ++i) {
                    t = oldTiles[i];
                    if ((t.roomId & invert) != 0) {
                        if (t.roomId == invert) {
                            p = t.pos;
                            t.fadeKill = true;
                            t.Kill(true);
                            tiles.Remove(p);
                            killedTiles[p] = true;
                        }
                        else {
                            t.roomId &= ~invert;
                        }
                    }
                }

                // Kills anything else standing on a removed floor position unless it has
                // SURVIVE_ROOM. The guard skips indices past the end, since Kill calls can shrink
                // allTiles by more than one.
                for (int i = map.allTiles.Count - 1; i > -1; --i) {
                    if (i >= map.allTiles.Count) continue;
                    t = map.allTiles[i];
                    if (killedTiles.ContainsKey(t.pos) && (t.prop & Tile.Prop.SURVIVE_ROOM) == 0) {
                        t.fadeKill = true;
                        t.spawned = null;
                        t.Kill(true);
                    }
                }

            }
        }


        // Every three rooms move to the next group letter, capped at the last. Example: roomCount
        // 7 gives 7 / 3 = 2, which is group C.
        int groupIndex = Mathf.Min(roomCount / 3, GROUP_NAMES.Length - 1);
        float[] floorWeights = FLOOR_WEIGHTS[groupIndex];
        // Collects only the tiles this constructor creates, and only when growing from an
        // entrance. The flood animation and the gate-distance shadows use it.
        Dictionary<Pos, Tile> prevTiles = new Dictionary<Pos, Tile>();
        string name = string.Empty;

        //floor and walls
        for (int j = y; j < y + height; ++j) {
            for (int i = x; i < x + width; ++i) {
                p = new Pos(i, j);
                //pick walls around outside
                if (j == y || j == y + (height - 1) || i == x || i == x + (width - 1)) {
                    // An existing tile here is the previous room's border, so it is reused and
                    // gains this room's bit instead of being replaced.
                    tiles.TryGetValue(p, out t);
                    //skip tile if a tile exists there
                    if (t == null) {
                        name = "WallBorder";
                        //if corner
                        if (i == x || i == x + (width - 1)) {
                            if (j == y + (height - 1) || j == y) {
                                name += "1";
                            }
                            else {
                                name += "4";
                            }
                        //middle
                        }
                        else {
                            name += "3";
                        }
                        t = Tile.CreateTile(name, i, j, "tile");
                        if (began) prevTiles[p] = t;
                    }
                }
                //not border, make floor
                else {
                    int curFloor = Rng.GetWeighted(floorWeights);
                    t = Tile.CreateTile("Floor" + GROUP_NAMES[groupIndex] + "Proc" + curFloor, i, j, "tile");
                    if (began) prevTiles[p] = t;
                }

                tiles[p] = t;
                roomTiles[p] = t;
                // Shared tiles end up holding two id bits, which is what lets a later constructor
                // tell shared tiles from ones owned by a single room.
                t.roomId |= id;
            }
        }

        //picking openings
        List<Tile.Dir> dirs = new List<Tile.Dir>(Tile.GATE_DIRS);
        // Gate positions in pick order. The paths and the gate loop below both read this list.
        List<Pos> spaces = new List<Pos>();
        // col keeps gates that many cells away from each corner. A shop room adds a third gate, a
        // wider margin and an extra UP candidate.
        int gates = 2;
        int col = 2;
        if (shoppingTime) {
            ++gates;
            ++col;
            dirs.Add(Tile.Dir.UP);
        }

        Pos far = new Pos();
        Pos shopGate = new Pos();
        int farthest = 0;
        int closest = int.MaxValue;
        Tile.Dir shopGateDir = Tile.Dir.NONE;
        // Each pick removes its direction, whether used or rejected, so no wall gets two gates and
        // the entrance wall is never chosen.
        while (gates > 0) {
            int dirIndex = Rng.GetInt(dirs.Count);
            Tile.Dir gateDir = dirs[dirIndex];
            if (gateDir != Tile.FLIP_DIR[dir]) {
                int gx = 0;
                int gy = 0;

                switch (gateDir) {
                    case Tile.Dir.UP:
                        // Example: width 9 with col 2 places the gate column at x + 2 plus
                        // Rng.GetInt(5).
                        gx = x + col + Rng.GetInt(width - (col * 2));
                        gy = y;
                        break;
                    case Tile.Dir.RIGHT:
                        gx = x + (width - 1);
                        gy = y + col + Rng.GetInt(height - (col * 2));
                        break;
                    case Tile.Dir.DOWN:
                        gx = x + col + Rng.GetInt(width - (col * 2));
                        gy = y + (height - 1);
                        break;
                    case Tile.Dir.LEFT:
                        gx = x;
                        gy = y + col + Rng.GetInt(height - (col * 2));
                        break;
                }

                Pos g = new Pos(gx, gy);
                int distToEntrance = g.DistTo(entrance);
                // The gate farthest from the entrance becomes the advanced gate. In a shop room
                // the nearest gate opens the shop closet instead; on a tie the later gate, so the
                // shop never takes the advanced gate.
                if (distToEntrance > farthest) {
                    far = g;
                    farthest = distToEntrance;
                }
                if (shoppingTime && distToEntrance <= closest) {
                    shopGate = g;
                    closest = distToEntrance;
                    shopGateDir = gateDir;
                }

                spaces.Add(g);
                --gates;
            }
            dirs.RemoveAt(dirIndex);
        }

        // Gate positions are border cells, so a tile exists there. The shop gate becomes a Closet,
        // and every other gate gets a Gate, with the farthest one marked advanced.
        for (int i = 0; i < spaces.Count; ++i) {
            Pos gatePos = spaces[i];
            tiles.TryGetValue(gatePos, out t);
            if (t != null) {
                if (shoppingTime && gatePos == shopGate) {
                    closet = new Closet(Closet.Type.SHOP, gatePos, SHOP_WIDTH, SHOP_HEIGHT, tiles, shopGateDir, this, floorWeights, GROUP_NAMES[groupIndex]);
                    shoppingTime = false;
                }
                else {
                    Gate g = Gate.Create(t, this, dir != Tile.Dir.NONE);
                    if (gatePos == far) {
                        g.SetAdvanced();
                    }
                }
            }
        }

        /*
        in depth room making here, initialize string map of walkable tiles
        */
        Pos p2 = new Pos();
        // Covers only the interior, with every cell set to the empty string meaning plain floor.
        // Later steps overwrite cells with wall names, null for holes, RESERVED, or item names.
        Dictionary<Pos, string> plan = InitStringMap();

        //pick wall spaces
        List<Pos> openSpaces = new List<Pos>(plan.Keys);
        List<Pos> wallList = new List<Pos>();
        float[] wallWeights = WALL_WEIGHTS[groupIndex];
        // Example: a 9 by 11 room has 63 interior cells, and a wallRatio of 0.2 gives ceil(12.6) =
        // 13 wall cells.
        int numblocks = Mathf.CeilToInt(openSpaces.Count * wallRatio);
        for (int i = 0; i < numblocks; ++i) {
            int index = Rng.GetInt(openSpaces.Count);
            p = openSpaces[index];
            openSpaces.RemoveAt(index);
            int w = Rng.GetWeighted(wallWeights);
            plan[p] = "Wall" + GROUP_NAMES[groupIndex] + "Proc" + w;
        }

        //put a couple holes
        int holeCount = Rng.GetInt(3);
        // Holes are null cells. GetFree never walks through them, and pasting removes their floor
        // tile.
        for (int i = 0; i < holeCount; ++i) {
            int holeWidth = 1 + Rng.GetInt1(3);
            int holeHeight = 1 + Rng.GetInt1(2);
            p = new Pos(x + Rng.GetInt1(this.width - (2 + holeWidth)), y + Rng.GetInt1(this.height - (2 + holeHeight)));

            for (int j = p.y; j < p.y + holeHeight; ++j) {
                for (int k = p.x; k < p.x + holeWidth; ++k) {
                    plan[new Pos(k, j)] = null;
                }
            }
        }

        //from each gate, draw line to center, clear col squares back and forth
        Pos junction = new Pos();
        // For the first room the junction stays the default Pos and gets the larger clearing
        // square below.
        if (dir != Tile.Dir.NONE) {
            junction = new Pos(x + col + Rng.GetInt(width - (col * 2)), y + col + Rng.GetInt(height - (col * 2)));
        }
        // Every path starts at the entrance, runs to the junction, then continues until it is next
        // to its gate. Because this runs after walls and holes, it overwrites them with RESERVED
        // and keeps every gate reachable.
        for (int i = 0; i < spaces.Count; ++i) {
            p = entrance;
            Pos gate = spaces[i];
            Tile.Dir curDir = Tile.Dir.NONE;
            // Starts the walk pointing inward from whichever edge the entrance sits on, which
            // WalkTo uses to break ties.
            if (p.x == x) {
                curDir = Tile.Dir.RIGHT;
            }
            if (p.y == y) {
                curDir = Tile.Dir.DOWN;
            }
            if (p.x == x + width - 1) {
                curDir = Tile.Dir.LEFT;
            }
            if (p.y == y + height - 1) {
                curDir = Tile.Dir.UP;
            }
            // A random start, plus one per step, rotates the direction order WalkTo tries, so ties
            // resolve differently along the path and the route bends.
            int count = Rng.GetInt(4);
            int safety = 0;
            while (p.DistTo(junction) > 0) {
                p = WalkTo(p, junction, count, ref curDir);
                plan[p] = RESERVED;
                ++count;
                if (safety++ > 200) {
                    break;
                }
            }
            safety = 0;
            // Stops one cell short because the gate itself is a border tile outside the plan. The
            // 200-step cap ends the loop if WalkTo cannot close the distance.
            while (p.DistTo(gate) > 1) {
                p = WalkTo(p, gate, count, ref curDir);
                plan[p] = RESERVED;
                ++count;
                if (safety++ > 200) {
                    break;
                }
            }
        }



        //clear square around the junction
        int radius = (dir == Tile.Dir.NONE ? 2 : 1);
        // The first room clears a 5 by 5 square, and later rooms a 3 by 3 square.
        for (int j = junction.y - radius; j <= junction.y + radius; ++j) {
            for (int i = junction.x - radius; i <= junction.x + radius; ++i) {
                p2.x = i;
                p2.y = j;
                plan[p2] = RESERVED;
            }
        }

        //clear one more space in a random direction
        Tile.Dir jDir = Rng.Pick(Tile.DIRS);
        // Two extra cells two steps out, in a random direction and the next one in DIRS, widen the
        // open area around the junction.
        p2 = junction.Dir(jDir, 2);
        plan[p2] = RESERVED;
        //turn right
        jDir = Tile.DIRS[(Tile.DIR_TO_INT[jDir] + 1) % Tile.DIRS.Length];
        p2 = junction.Dir(jDir, 2);
        plan[p2] = RESERVED;

        //get a list of walkables, plant loot/threats/useful
        openSpaces = GetFree(junction, plan, out wallList);

        // The loot roll happens at most once per IncrementRoom. After roomCount 3 it plants two
        // items instead of one.
        if (bling) {
            bling = false;
            float[] weights = PositiveArrayCopy(lootWeights);
            int lootCount = roomCount > 3 ? 2 : 1;
            for (int i = 0; i < lootCount; ++i) {
                string item = LOOT[Rng.GetWeighted(weights)];
                if (WALL_ENTITY.ContainsKey(item)) {
                    PlantItem(wallList, item, plan);
                }
                else {
                    PlantItem(openSpaces, item, plan);
                }
                // A Villager or Runner earns one bonus roll, using the same weight copy.
                if (item == "Villager" || item == "Runner") {
                    item = LOOT[Rng.GetWeighted(weights)];
                    if (WALL_ENTITY.ContainsKey(item)) {
                        PlantItem(wallList, item, plan);
                    }
                    else {
                        PlantItem(openSpaces, item, plan);
                    }
                }
            }
        }

        // Computed after loot planting, since PlantItem removes each used cell from openSpaces.
        numblocks = Mathf.CeilToInt(openSpaces.Count * threatRatio);
        float[] currentThreatWeights = PositiveArrayCopy(threatWeights);

        int enabledCount = 0;
        string report = string.Empty;
        List<int> powerful = new List<int>();
        List<int> poor = new List<int>();
        // Splits the threats enabled for this room into decaying "powerful" ones and non-decaying
        // "poor" ones.
        for (int i = 0; i < currentThreatWeights.Length; ++i) {
            if (currentThreatWeights[i] > 0) {
                report += THREATS[i] + " ";
                ++enabledCount;
                if (THREAT_WEIGHT_DECAY[i] > 0) {
                    powerful.Add(i);
                }
                else {
                    poor.Add(i);
                }
            }
        }

        //subset rng
        if (enabledCount > 3) {
            // With more than three enabled, keeps about threatTotal of them. Example: 10 enabled
            // at 0.8 keeps 8. Plucking stops early to leave at least one powerful and two poor
            // threats, so more may survive than the target.
            enabledCount = Mathf.CeilToInt(enabledCount * threatTotal);
            while (powerful.Count + poor.Count > enabledCount) {
                if (Rng.CoinFlip() || poor.Count <= 2) {
                    if (powerful.Count > 1) {
                        Rng.Pluck(powerful);
                        continue;
                    }
                }
                if (poor.Count > 2) {
                    Rng.Pluck(poor);
                }
                else {
                    break;
                }
            }
            Dictionary<int, bool> threatFilter = new Dictionary<int, bool>();
            report = string.Empty;
            for (int i = 0; i < powerful.Count; ++i) {
                threatFilter[powerful[i]] = true;
            }
            for (int i = 0; i < poor.Count; ++i) {
                threatFilter[poor[i]] = true;
            }
            // Threats dropped from the subset get weight 0 here, so neither the threat picks nor
            // RollSpawn can choose them.
            for (int i = 0; i < currentThreatWeights.Length; ++i) {
                if (!threatFilter.ContainsKey(i)) {
                    currentThreatWeights[i] = 0;
                }
                else {
                    report += THREATS[i] + " ";
                }
            }
        }

        // Per-room pick counts that GetItem checks against THREAT_MAX.
        int[] counts = new int[threatWeights.Length];
        for (int i = 0; i < numblocks; ++i) {
            string item = GetItem(THREATS, currentThreatWeights, THREAT_WEIGHT_DECAY, counts, THREAT_MAX);
            // Chest and Turret replace a wall cell next to the reachable area, and other threats
            // take a free cell.
            if (WALL_ENTITY.ContainsKey(item)) {
                PlantItem(wallList, item, plan);
            }
            else {
                PlantItem(openSpaces, item, plan);
            }
        }

        // Uses the free cells left after threats. Utilities decay but have no cap.
        numblocks = Mathf.CeilToInt(openSpaces.Count * utilRatio);
        float[] currentUtilWeights = PositiveArrayCopy(utilWeights);
        for (int i = 0; i < numblocks; ++i) {
            string item = GetItem(UTILS, currentUtilWeights, UTIL_WEIGHT_DECAY);
            if (WALL_ENTITY.ContainsKey(item)) {
                PlantItem(wallList, item, plan);
            }
            else {
                PlantItem(openSpaces, item, plan);
            }
        }

        // After roomCount 4, a tenth of the walls bordering the reachable area, rounded up, become
        // BreakWall entities.
        if (roomCount > 4) {
            numblocks = Mathf.CeilToInt(BREAK_WALL_RATIO * wallList.Count);
            for (int i = 0; i < numblocks; ++i) {
                PlantItem(wallList, "BreakWall", plan);
            }
        }

        // Reads every plan key, including cells outside the interior that the junction clearing
        // may have added.
        openSpaces = new List<Pos>(plan.Keys);
        List<Tile> roomActions = new List<Tile>();
        //now we parse plan and paste everything
        for (int i = 0; i < openSpaces.Count; ++i) {
            p = openSpaces[i];
            int num = 0;
            string nameOnly = plan[p];
            string prefix = Tile.PrefixAndNumber(nameOnly, out num);
            tiles.TryGetValue(p, out t);
            if (t != null) {
                // Reserved and empty cells keep their plain floor.
                if (prefix == RESERVED || prefix == string.Empty) {
                    continue;
                }
                // A null prefix is a hole: the floor tile is killed and dropped from prevTiles, so
                // no rise effect or shadow is applied to it.
                if (prefix == null) {
                    t.Kill(false);
                    tiles.Remove(p);
                    prevTiles.Remove(p);
                }
                else if (prefix != "BreakWall" && prefix.Contains("Wall")) {
                    // BreakWall is excluded here so it falls through and is created as an entity,
                    // while other wall names restyle the floor tile.
                    t.SetAsWall(nameOnly);
                }
                else {
                    // Entities are created on their own "entity" layer above the floor tile, which
                    // stays in tiles.
                    Tile u = Tile.CreateTile(nameOnly, p.x, p.y, "entity");
                    if (nameOnly == "Spawner" || nameOnly == "BreakableTrap") {
                        // Spawns are rolled from this room's decayed and filtered threat weights,
                        // so only threats enabled here can appear.
                        string spawnName = RollSpawn(currentThreatWeights);
                        u.SetSpawned(spawnName);
                        if (nameOnly == "Spawner") {
                            switch (spawnName) {
                                case "TurnerTough":
                                case "TurnerPush":
                                case "SkeletonPush":
                                    (u as Spawner).SetDelay(6);
                                    break;
                            }
                        }
                    }
                    // Entities in the first room skip SetSpawn.
                    if (dir != Tile.Dir.NONE) {
                        u.SetSpawn();
                    }
                    roomActions.Add(u);
                }
            }
        }

        // Runs only after every entity is placed, so each RoomInit sees the complete plan.
        roomActions.ForEach(a => a.RoomInit(plan));

        // The closet is built after the room's entities exist.
        if (closet != null) closet.Create();

        // Stays 0 for the first room, whose prevTiles is empty.
        int towardGate = 0;
        if (prevTiles.Values.Count > 0) {
            Tile next = null;
            // The first cell past the entrance in the growth direction seeds the flood. It is
            // missing only if a hole or other removal took it out of prevTiles.
            prevTiles.TryGetValue(entrance.Dir(dir, 1), out next);
            if (next != null) {
                List<Tile> seeds = new List<Tile> { next };
                //get flood
                towardGate = map.FloodTiles(seeds, AddToSpawns, prevTiles) + 3;
            }
            else {
                Debug.Log("ERROR: new room inaccessible at " + entrance.Dir(dir, 1).ToString());
            }
        }

        //wall shadows
        List<Tile> mapTiles = new List<Tile>(tiles.Values);
        // Walkable tiles from older rooms pass 0, and tiles created for this room pass the flood
        // result plus 3.
        foreach (Tile tile in mapTiles) {
            if ((tile.prop & Tile.Prop.WALKABLE) != 0) {
                prevTiles.TryGetValue(tile.pos, out t);
                tile.GetWallShadow((t == null ? 0 : towardGate));
            }
        }
    }

    //static methods START
    public static void Create(Pos player, Pos entrance, Dictionary<Pos, Tile> tiles, Tile.Dir dir = Tile.Dir.NONE, Room current = null) {
        // The first room is INIT_WIDTH wide and INIT_HEIGHT tall. Each later room grows one axis by 2, or
        // shrinks it by 1 when the growth would reach the maximum. Example: width 15 becomes 17,
        // which is not below 16, so it becomes 14.
        int width = INIT_WIDTH;
        int height = INIT_HEIGHT;
        if (current != null) {
            width = current.width;
            height = current.height;
            if (Rng.CoinFlip()) {
                width += 2;
                if (width >= MAX_WIDTH) {
                    width -= 3;
                }
            }
            else {
                height += 2;
                if (height >= MAX_HEIGHT) {
                    height -= 3;
                }
            }
        }

        // A run start resets every static counter, list, weight array and ratio before the
        // constructor reads them.
        if (dir == Tile.Dir.NONE) {
            idsUsed = 0;
            roomCount = 0;
            weaponDrop = 0f;
            rooms = new List<Room>();
            fadeIns = new List<Gfx>();
            fadeOuts = new List<Gfx>();
            threatWeights = new float[THREAT_WEIGHT_INIT.Length];
            System.Array.Copy(THREAT_WEIGHT_INIT, threatWeights, THREAT_WEIGHT_INIT.Length);
            utilWeights = new float[UTIL_WEIGHT_INIT.Length];
            System.Array.Copy(UTIL_WEIGHT_INIT, utilWeights, UTIL_WEIGHT_INIT.Length);
            lootWeights = new float[LOOT_WEIGHT_INIT.Length];
            System.Array.Copy(LOOT_WEIGHT_INIT, lootWeights, LOOT_WEIGHT_INIT.Length);
            wallRatio = WALL_RATIO_INIT;
            threatRatio = THREAT_RATIO_INIT;
            utilRatio = UTIL_RATIO_INIT;
            threatTotal = THREAT_TOTAL_INIT;
        }
        // rooms.Add comes after the constructor, so the constructor's rooms.Count checks see only
        // the rooms that existed before this one.
        Room r = new Room(player, entrance, width, height, tiles, dir, current);
        rooms.Add(r);
    }

    //static methods END

    public static void IncrementRoom() {
        // Call between rooms. The next Create reads every value changed here.
        ++roomCount;
        GameController.roomScore++;
        gc.UpdateScoreText();
        // Each weight rises by 1, so threats with more negative starting weights unlock in later
        // rooms.
        for (int i = 0; i < threatWeights.Length; ++i) {
            threatWeights[i] += 1;
        }
        for (int i = 1; i < lootWeights.Length; ++i) {
            lootWeights[i] += 1;
        }
        for (int i = 0; i < utilWeights.Length; ++i) {
            utilWeights[i] += 1;
        }
        // Each ratio moves by a fixed step up to its cap. wallRatio goes from 0.2 to 0.3 in 20
        // rooms, utilRatio reaches 0.15 after 6, and threatTotal falls to 0.6 after 10.
        wallRatio += WALL_RATIO_INC;
        if (wallRatio > WALL_RATIO_MAX) {
            wallRatio = WALL_RATIO_MAX;
        }

        threatRatio += THREAT_RATIO_INC;
        if (threatRatio > THREAT_RATIO_MAX) {
            threatRatio = THREAT_RATIO_MAX;
        }
        utilRatio += UTIL_RATIO_INC;
        if (utilRatio > UTIL_RATIO_MAX) {
            utilRatio = UTIL_RATIO_MAX;
        }
        threatTotal -= THREAT_TOTAL_DEC;
        if (threatTotal < THREAT_TOTAL_MIN) {
            threatTotal = THREAT_TOTAL_MIN;
        }

        // Every increment grants a loot roll to the next room.
        bling = true;
        if (roomCount > 0 && roomCount % SHOP_INTERVAL == 0) {
            shoppingTime = true;
        }

        if (weaponDrop < WEAPON_DROP_MAX) {
            weaponDrop += WEAPON_DROP_INC;
        }

        // These unlocks land on roomCount 3, 6, 9 and 12, the same counts at which roomCount / 3
        // moves the constructor to group B, C, D and E.
        if (roomCount == 3) {
            Achievements.Unlock(Achievements.ID.ROCKYS);
        }
        else if (roomCount == 6) {
            Achievements.Unlock(Achievements.ID.FACTORY);
        }
        else if (roomCount == 9) {
            Achievements.Unlock(Achievements.ID.GRAVEYARD);
        }
        else if (roomCount == 12) {
            Achievements.Unlock(Achievements.ID.CASTLE);
        }
    }

    /// <summary>
    /// Reuses GetItem without decay or counts, so rolling a spawn never changes the weights. After
    /// 101 illegal picks it falls back to "Slime".
    /// </summary>
    public string RollSpawn(float[] _threatWeights) {
        int limit = 0;
        string spawn = string.Empty;
        while (!SPAWNER_LEGAL.ContainsKey(spawn)) {
            spawn = GetItem(THREATS, _threatWeights);
            if (limit++ > 100) {
                spawn = "Slime";
                break;
            }
        }
        return spawn;
    }

    /// <summary>
    /// Does nothing when no cells remain. The chosen cell is removed from the list, so no cell
    /// receives two items.
    /// </summary>
    public void PlantItem(List<Pos> spaces, string item, Dictionary<Pos, string> plan) {
        if (spaces.Count > 0) {
            int index = Rng.GetInt(spaces.Count);
            Pos p = spaces[index];
            spaces.RemoveAt(index);
            plan[p] = item;
            lastPlant = item;
        }
    }

    /// <summary>
    /// Picks an index by weight, then adjusts that same array for later picks: decay lowers the
    /// weight, clamped at 0. Pass per-room copies, because the caller's array is changed.
    /// </summary>
    public string GetItem(string[] names, float[] weights, float[] decay = null, int[] counts = null, int[] limits = null) {
        int index = Rng.GetWeighted(weights);
        if (decay != null) {
            weights[index] -= decay[index];
            if (weights[index] < 0) {
                weights[index] = 0;
            }
        }
        if (counts != null) {
            ++counts[index];
            // The cap equals the maximum number of picks. With a limit of 2, the first pick leaves
            // count 1, and 1 + 1 > 2 is false; the second pick makes 3 > 2 true and zeroes the
            // weight.
            if (limits[index] > 0 && counts[index] + 1 > limits[index]) {
                weights[index] = 0;
            }
        }
        return names[index];
    }


    /// <summary>
    /// Flood callback. Each tile gets a RiseGfx delayed by twice its flood distance, so the room
    /// rises outward from the entrance. It is also recorded in fadeIns for cleanup by the next
    /// room.
    /// </summary>
    public static bool AddToSpawns(Tile t, int dist) {
        RiseGfx rise = new RiseGfx(t.renderer, t.depthSorter, dist * 2, true);
        gc.gfxs.Add(rise);
        fadeIns.Add(rise);
        return true;
    }

    /// <summary>
    /// Takes one step toward dest among the four directions, starting the scan at stepCount modulo
    /// the count of directions.
    /// </summary>
    public Pos WalkTo(Pos p, Pos dest, int stepCount, ref Tile.Dir currentDir) {
        int bestDist = int.MaxValue;
        Pos bestPos = new Pos();
        Tile.Dir bestDir = Tile.Dir.NONE;
        //target tile, followed by directions
        for (int i = 0; i < Tile.DIRS.Length; ++i) {
            Tile.Dir stepDir = Tile.DIRS[(stepCount + i) % Tile.DIRS.Length];
            Pos step = p.Dir(stepDir, 1);
            // Only cells strictly inside the border are allowed, so paths never touch walls or
            // gates. If none qualify, the default Pos and NONE are returned.
            if ((step.x > x) && (step.y > y) && (step.x < (x + (width - 1))) && (step.y < (y + (height - 1)))) {
                int stepDist = step.DistTo(dest);
                // The closest step wins. On a tie the current heading is kept; otherwise the
                // earlier direction in the rotated order wins.
                if (stepDist < bestDist || (stepDist == bestDist && stepDir == currentDir)) {
                    bestDist = stepDist;
                    bestPos = step;
                    bestDir = stepDir;
                }
            }
        }

        currentDir = bestDir;
        return bestPos;
    }

    /// <summary>
    /// Every interior cell, excluding the border ring, maps to the empty string. Example: 9 by 11
    /// gives 7 by 9 cells.
    /// </summary>
    public Dictionary<Pos, string> InitStringMap() {
        Dictionary<Pos, string> planned = new Dictionary<Pos, string>();
        Pos p = new Pos();

        for (int j = y + 1; j < y + (height - 1); ++j) {
            for (int i = x + 1; i < x + (width - 1); ++i) {
                p.x = i;
                p.y = j;
                planned[p] = string.Empty;
            }
        }

        return planned;
    }

    //includes all open spaces in the list, but not the walls themselves (goes into separate list)
    public List<Pos> GetFree(Pos junction, Dictionary<Pos, string> tiles, out List<Pos> walls) {
        // Breadth-first search from the junction. Cells missing from the plan or null are
        // impassable, and wall cells are recorded but not entered.
        List<Pos> ret = new List<Pos>();
        walls = new List<Pos>();
        // The junction is marked explored up front, so it is never returned as a free cell.
        Dictionary<Pos, bool> explored = new Dictionary<Pos, bool> { { junction, true } };
        Queue<Pos> q = new Queue<Pos>();
        q.Enqueue(junction);
        Pos next = new Pos();
        string curName = null;
        while (q.Count > 0) {
            int c = q.Count;
            while (c-- > 0) {
                Pos now = q.Dequeue();
                for (int i = 0; i < Tile.DIRS.Length; ++i) {
                    next = now.Dir(Tile.DIRS[i], 1);
                    tiles.TryGetValue(next, out curName);
                    if (curName != null && !explored.ContainsKey(next)) {
                        explored[next] = true;
                        // Walls are collected only where they touch the reachable area, so wall
                        // entities planted there sit beside reachable floor.
                        if (curName.IndexOf("Wall") != -1) {
                            if (next.x > x && next.x < (x + width) && next.y > y && next.y < (y + height)) {
                                walls.Add(next);
                            }
                        }
                        else {
                            q.Enqueue(next);
                            // RESERVED cells are walked through but left out of the result, so
                            // planting never blocks a carved path.
                            if (curName != RESERVED) {
                                ret.Add(next);
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }


    /// <summary>
    /// Half-open bounds that include the border ring. Example: x 0 and width 9 cover columns 0
    /// through 8.
    /// </summary>
    public bool Contains(Pos p) {
        return (p.x >= x && p.y >= y && p.x < (x + width) && p.y < (y + height));
    }

    /// <summary>
    /// Rectangles that only touch do not count. A room starting at column 9 does not intersect one
    /// spanning columns 0 through 8.
    /// </summary>
    public bool Intersects(Room r) {
        return (r.x < (x + width) && r.y < (y + height) && (r.x + r.width) > x && (r.y + r.height) > y);
    }

    public override string ToString() {
        return "(" + x + "," + y + "," + width + "," + height + ")";
    }

    //utility
    public static float[] PositiveArrayCopy(float[] source) {
        // Returns a new array with negatives set to 0, so the weights stay non-negative and
        // changes to the copy leave the source untouched.
        float[] ret = new float[source.Length];
        for (int i = 0; i < source.Length; ++i) {
            ret[i] = source[i] > 0 ? source[i] : 0;
        }
        return ret;
    }

}
