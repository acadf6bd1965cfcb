using System.Collections.Generic;
using UnityEngine;

public class Puddler : Actor
{
    public int asleep;
    public List<Tile.Dir> backup;
    public List<int> backupValues;

    public const int SLEEP = 4;

    public Anim bubbleAnim;
    public SpriteRenderer bubbleRender;
    public DepthSorter bubbleDepthSorter;

    public Puddler(string id, int x, int y) : base(id, x, y, true)
    {
        Tile.map.enemyActors.Add(this);
        Tile.map.playerTargets.Add(this);
        prop |= Tile.Prop.MONSTER | Tile.Prop.HEAVY;
        anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.puddlerScenes, "idle");
        backup = new List<Tile.Dir>();
        backupValues = new List<int>();
        bubbleRender = Tile.gc.CreateSpriteObj(Lib.inst.blank, ToVector3(Tile.Dir.NONE), "tile", "bubbles");
        bubbleDepthSorter = DepthSorter.last;
        bubbleDepthSorter.zPos = FX_Z;
        bubbleAnim = Tile.map.AddAnim(bubbleRender, bubbleDepthSorter, Lib.inst.puddlerScenes, "hide");
    }

    public override void RoomInit(Dictionary<Pos, string> plan)
    {
        var queue = new Queue<Tile>();
        queue.Enqueue(Tile.map.tiles[pos]);
        Tile.map.tiles[pos].SetPuddle();

        var closed = new Dictionary<Pos, bool>();
        Pos p;
        Tile tile = null;
        // The budget is 8 plus Rng.GetInt(8) puddles, beyond the spawn tile itself.
        int maxPuddles = 8 + Rng.GetInt(8);

        while (queue.Count > 0)
        {
            // Only the tiles queued before this pass are handled, so puddles grow one ring at a
            // time around the spawn.
            int qFirst = queue.Count;
            while (qFirst-- > 0)
            {
                Tile now = queue.Dequeue();

                // process in a random direction to make puddles spread out in a random way
                int rotOff = Rng.GetInt(4);

                for (int i = 0; i < 4; i++)
                {
                    p = now.pos.Dir(Tile.DIRS[(i + rotOff) % 4]);
                    Tile.map.tiles.TryGetValue(p, out tile);
                    if (tile != null && (tile.prop & Tile.Prop.WALKABLE) != 0 && !Tile.map.occupied.ContainsKey(p) &&
                    !closed.ContainsKey(p))
                    {
                        queue.Enqueue(tile);
                        // Marking a tile closed when it is queued stops it being queued or counted
                        // twice.
                        closed[p] = true;
                        tile.SetPuddle();
                        if (--maxPuddles <= 0)
                        {
                            // Clearing the queue and zeroing qFirst ends all three loops once the
                            // budget runs out.
                            queue.Clear();
                            qFirst = 0;
                            break;
                        }
                    }
                }
            }
        }
    }

    public override void BeginTurn()
    {
        if (asleep <= 0)
        {
            Chase();

            // orthos need to see the forward step first to kick off the backup or reversal attempt
            int i = 0;

            for (i = 0; i < backup.Count; i++)
            {
                dir = backup[i];
                SetTarget(dir);
                Tile dirTile = null;
                Tile.map.tiles.TryGetValue(pos.Dir(dir), out dirTile);
                // A step is taken only if it attacks a hostile target or lands on a puddle, so the
                // puddler never leaves its puddles.
                if (target != null && target.team != team || (dirTile != null && (dirTile.prop & Tile.Prop.PUDDLE) != 0))
                {
                    break;
                }
            }

            // if no steps back are possible, then puddler really does have to do a complete 180
            if (i == backup.Count)
            { dir = Tile.Dir.NONE; }

            // SetMove is told whether the step is blocked.
            SetMove(dir, !CanWalk(dir));

            if (target != null && target.team != team)
            {
                target.Hit(this);
                AttackAnim(target);
                state = State.ATTACK;
            }
            else if (pos == oldPos)
            {
                state = State.NOPE;
            }
            else
            {
                state = State.WALK;
            }

            // Refreshes floor for the tile the move ended on.
            Tile.map.tiles.TryGetValue(pos, out floor);
        }
        else
        {
            asleep--;
            // With SLEEP at 4 this fires on the third turn after a hit, one turn before
            // resurfacing.
            if (asleep == 1)
            {
                anim.SetScene("ready");
                bubbleAnim.SetScene("bubbles");
            }
            else if (asleep <= 0)
            {
                if (!Tile.map.occupied.ContainsKey(pos))
                {
                    bubbleAnim.SetScene("hide");
                    anim.SetScene("in");
                    depthSorter.zPos = OBJ_Z;
                    // Resurfacing clears these flags and claims the tile again. Hit freed it, so
                    // others could cross the puddle meanwhile.
                    prop &= ~(Tile.Prop.PUDDLE | Tile.Prop.INVULNERABLE);
                    Tile.map.occupied[pos] = this;
                }
                else
                {
                    // The tile is taken, so it stays hidden and retries next turn. The scenes
                    // already show "ready".
                    asleep = 1;
                }
            }
        }
    }

    public override void Chase()
    {
        // run a comparison of directions for best chase option in this order:
        //      1) first dir lands closest?
        //      2) first dir is in same axis as last dir, but it's a diff dir?
        //      3) last dir is still in the same axis as the best dir?
        //      4) the first axis dir?
        // if there are options to back up, keep track of those.. but this is a fallback
        // rather than a primary decision

        backup.Clear();
        backupValues.Clear();

        int distance = int.MaxValue;
        Tile.Dir option = Tile.Dir.NONE;

        for (int i = 0; i < Tile.DIRS.Length; i++)
        {
            Tile t = null;
            // Starting the scan at turnCount rotates which direction wins a distance tie, so ties
            // do not always go the same way.
            Tile.Dir d = Tile.DIRS[(turnCount + i) % Tile.DIRS.Length];
            var checkPos = pos.Dir(d);
            Tile.map.tiles.TryGetValue(checkPos, out t);

            // first, skip dirs that are wall/out of bounds, not walkable, or reserved by another monster
            if (t != null && Tile.map.walkDist.ContainsKey(checkPos) && !Tile.map.reserved.ContainsKey(checkPos))
            {
                if (!Tile.map.occupied.ContainsKey(checkPos) || Tile.map.occupied[checkPos].team != team)
                {
                    // Example: with N=3, E=5, S=4, W=5 scanned in that order, backup ends as N3,
                    // S4, E5, W5. Index 0 holds the chosen chase direction.
                    int dirDist = Tile.map.walkDist[checkPos];

                    // new dist is better OR it's the same as the best but preferred because of no course change
                    if (dirDist < distance || (dirDist == distance && d == dir))
                    {
                        distance = dirDist;
                        option = d;
                        // Inserting at the front keeps backup ordered by ascending distance,
                        // because each new best is no worse than all earlier entries.
                        backup.Insert(0, d);
                        backupValues.Insert(0, dirDist);
                    }
                    // put the new backup in the right order, if there are enough existing backups to compare to
                    else if (backup.Count > 1)
                    {
                        int j;

                        // skip index 0 since that's the global best and the backup loop starts at 1
                        for (j = 1; j < backup.Count; j++)
                        {
                            if (backupValues[j] > dirDist)
                            {
                                backup.Insert(j, d);
                                backupValues.Insert(j, dirDist);
                                break;
                            }
                        }
                        // insertion didn't happen, so this is the new worst value
                        if (j == backup.Count)
                        {
                            backup.Add(d);
                            backupValues.Add(dirDist);
                        }
                    }
                    // too few backups to compare to, so just add it at the end
                    else
                    {
                        backup.Add(d);
                        backupValues.Add(dirDist);
                    }
                }
            }
        }

        dir = option;
    }

    public override void EndTurn()
    {
        base.EndTurn();
        state = State.IDLE;
        // Keeps the bubbles on the puddler's current tile after a move.
        bubbleRender.transform.localPosition = ToVector3(Tile.Dir.NONE);
    }

    public override void SetDanger()
    {
        // A sleeping puddler marks no danger tiles.
        if (asleep <= 0)
        {
            base.SetDanger();
        }
    }

    public override void Hit(Tile source, bool fatal = false)
    {
        if ((source.prop & Tile.Prop.BOMB) != 0 || fatal)
        {
            CreateDebris(Lib.inst.puddlerDebris, Lib.inst.puddlerSetDebris);
            SoundManager.QueueDistSound("croc-death-" + Rng.GetInt1(2), Tile.gc.player.pos.DistTo(pos));
            hitKill = true;
            Kill();
        }
        else
        {
            anim.SetScene("sleep");
            asleep = SLEEP;
            prop |= Tile.Prop.PUDDLE | Tile.Prop.INVULNERABLE;
            // Freeing the tile while asleep lets others walk onto it. Resurfacing waits until it
            // is empty again.
            Tile.map.occupied.Remove(pos);
            depthSorter.zPos = 2.6f;
        }
    }

    public override void Kill(bool pool = true)
    {
        // The bubble sprite is separate from the body, so it must be released here as well.
        Tile.gc.DestroySpriteObj(bubbleRender, bubbleDepthSorter, pool);
        bubbleAnim.active = false;
        base.Kill(pool);
    }
}
