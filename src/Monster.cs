/// <summary>
/// A Monster is a turn-based enemy whose look and rules come from its race and one extra prop. A
/// PUSH or GOLD prop turns it into a fire-proof pusher, and GOLD also drops a coin. A SKULL may
/// carry a BOMB. A SLIME alternates between resting and acting, tracked by idN. BeginTurn chases
/// and sets state. Main and EndTurn pass the turn on to the target a pusher is moving, and EndTurn
/// then resets the state to IDLE unless it is sliding. Any hit kills the monster, with debris,
/// sound or an explosion chosen by its props.
/// </summary>
public class Monster : Actor
{
    public enum Race
    {
        NONE,
        SKULL,
        SLIME
    }

    public Monster.Race race;

    public Monster(string id, int x, int y, Monster.Race race = Monster.Race.NONE, Tile.Prop addProp = Tile.Prop.NONE) : base(id, x, y, true)
    {
        this.race = race;
        Tile.map.enemyActors.Add(this);
        Tile.map.playerTargets.Add(this);
        base.prop |= (Tile.Prop.MONSTER | Tile.Prop.HEAVY);
        // PUSH and GOLD skip the race switch, so this constructor sets no animation for them. A
        // NONE race likewise gets none.
        if (addProp == Tile.Prop.PUSH)
        {
            base.prop |= (Tile.Prop.FIRE_PROOF | Tile.Prop.PUSH);
        }
        else if (addProp == Tile.Prop.GOLD)
        {
            base.prop |= (Tile.Prop.FIRE_PROOF | Tile.Prop.PUSH | Tile.Prop.GOLD);
            this.spawned = "Coin";
        }
        else
        {
            switch (race)
            {
            case Monster.Race.SKULL:
                // BOMB is only honoured for SKULL; for a SLIME the prop is ignored.
                if (addProp == Tile.Prop.BOMB)
                {
                    this.anim = Tile.map.AddAnim(this.renderer, this.depthSorter, Lib.inst.skeletonBombScenes, "idle", false, 0);
                    base.prop |= Tile.Prop.BOMB;
                }
                else
                {
                    this.anim = Tile.map.AddAnim(this.renderer, this.depthSorter, Lib.inst.skeletonScenes, "idle", false, 0);
                }
                break;
            case Monster.Race.SLIME:
                this.anim = Tile.map.AddAnim(this.renderer, this.depthSorter, Lib.inst.slimeScenes, null, false, 0);
                // A SLIME with idN 1 starts in the attack scene, so it acts on its first turn.
                if (this.idN == 1)
                {
                    this.anim.SetScene("attack", false, string.Empty, null);
                }
                else
                {
                    this.anim.SetScene("idle", false, string.Empty, null);
                }
                break;
            }
        }
    }

    public override void BeginTurn()
    {
        if (this.race == Monster.Race.SLIME)
        {
            // If idN starts at 0, the slime shows attack, sets idN to 1 and returns without
            // moving. On the next turn it shows idle, sets idN to 0 and acts, so it acts every
            // second turn.
            if (this.idN == 1)
            {
                this.anim.SetScene("idle", false, string.Empty, null);
                this.idN = 0;
            }
            else
            {
                this.anim.SetScene("attack", false, string.Empty, null);
                this.idN = 1;
                return;
            }
        }
        if (this.state != Actor.State.SLIDING || !this.CanWalk(this.dir))
        {
            this.Chase();
        }
        base.SetTarget(this.dir);
        base.SetMove(this.dir, !this.CanWalk(this.dir));
        if (this.target != null && this.target.team != this.team)
        {
            // A pusher does not hit its target. It walks into it, and Main and EndTurn then drive
            // the target's own update.
            if ((this.prop & Tile.Prop.PUSH) != 0)
            {
                this.state = Actor.State.WALK;
            }
            else
            {
                this.target.Hit(this, false);
                base.AttackAnim(this.target);
                this.state = Actor.State.ATTACK;
            }
        }
        else if (this.pos == this.oldPos)
        {
            this.state = Actor.State.NOPE;
        }
        else
        {
            this.state = Actor.State.WALK;
        }
        // The floor is refreshed from the new position after the move.
        Tile.map.tiles.TryGetValue(this.pos, out this.floor);
    }

    public override void Main()
    {
        base.Main();
        // The target is forwarded only while the pusher is walking or sliding, which matches the
        // check in EndTurn.
        if ((this.prop & Tile.Prop.PUSH) != 0 && this.target != null && (this.state == Actor.State.WALK || this.state == Actor.State.SLIDING))
        {
            (this.target as Actor).Main();
        }
    }

    public override void EndTurn()
    {
        base.EndTurn();
        if ((this.prop & Tile.Prop.PUSH) != 0 && this.target != null && (this.state == Actor.State.WALK || this.state == Actor.State.SLIDING))
        {
            (this.target as Actor).EndTurn();
        }
        // SLIDING is kept so that the next BeginTurn can continue the slide.
        if (this.state != Actor.State.SLIDING)
        {
            this.state = Actor.State.IDLE;
        }
    }

    public override void SetDanger()
    {
        // A slime signals danger only when idN is 1, the state before a turn in which it acts.
        if (this.race != Monster.Race.SLIME || this.idN == 1)
        {
            base.SetDanger();
        }
    }

    public override void Hit(Tile source, bool fatal = false)
    {
        // GOLD is checked before PUSH because gold monsters also carry PUSH. Without this order
        // they would get stone debris.
        if ((this.prop & Tile.Prop.GOLD) != 0)
        {
            this.CreateDebris(Lib.inst.goldDebris, null);
            SoundManager.QueueDistSound("kill_statue_gold", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
        }
        else if ((this.prop & Tile.Prop.PUSH) != 0)
        {
            this.CreateDebris(Lib.inst.stoneDebris, null);
            SoundManager.QueueDistSound("kill_statue", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
        }
        else if ((this.prop & Tile.Prop.BOMB) != 0)
        {
            // The explosion uses the source's position and dir instead of creating debris.
            Bomb.Explode(source.pos, this.pos, source.dir);
        }
        else
        {
            switch (this.race)
            {
            case Monster.Race.SKULL:
                SoundManager.QueueDistSound("kill_skull", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
                this.CreateDebris(Lib.inst.skeletonDebris, null);
                break;
            case Monster.Race.SLIME:
                // A number from Rng.GetInt1(3) is appended to the name to pick one of the blob
                // sounds.
                SoundManager.QueueDistSound("kill_blob_" + Rng.GetInt1(3), Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
                this.CreateDebris(Lib.inst.slimeDebris, null);
                break;
            }
        }
        // Every branch ends here, so any hit kills the monster.
        this.hitKill = true;
        this.Kill(true);
    }
}
