/*
 * A Mimic is an enemy that waits closed until an active player comes within distance 2. On that
 * turn it opens, plays a sound and becomes awake. Once awake it chases and attacks the same way
 * Monster does. It signals danger only while awake. Any hit kills it, and it may drop a
 * merchandise item instead of a coin.
 */
using System;

public class Mimic : Actor
{
    public bool awake;

    public Mimic(string id, int x, int y) : base(id, x, y, true)
    {
        Tile.map.enemyActors.Add(this);
        Tile.map.playerTargets.Add(this);
        base.prop |= (Tile.Prop.MONSTER | Tile.Prop.HEAVY);
        this.anim = Tile.map.AddAnim(this.renderer, this.depthSorter, Lib.inst.mimicScenes, "wait", false, 0);
        this.spawned = "Coin";
    }

    public override void BeginTurn()
    {
        if (this.awake)
        {
            // Chase is called unless the mimic is sliding and can still walk its current dir, so a
            // slide continues.
            if (this.state != Actor.State.SLIDING || !this.CanWalk(this.dir))
            {
                this.Chase();
            }
            base.SetTarget(this.dir);
            base.SetMove(this.dir, !this.CanWalk(this.dir));
            // The state comes from the outcome: an enemy target means an attack, an unchanged
            // position means NOPE, and anything else means WALK.
            if (this.target != null && this.target.team != this.team)
            {
                this.target.Hit(this, false);
                base.AttackAnim(this.target);
                this.state = Actor.State.ATTACK;
            }
            else if (this.pos == this.oldPos)
            {
                this.state = Actor.State.NOPE;
            }
            else
            {
                this.state = Actor.State.WALK;
            }
            Tile.map.tiles.TryGetValue(this.pos, out this.floor);
        }
        else if (Tile.gc.player.active && Tile.gc.player.DistTo(this) <= 2)
        {
            this.anim.SetScene("open", false, string.Empty, null);
            SoundManager.QueueDistSound("check_mimic", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1.5f);
            this.awake = true;
        }
    }

    public override void EndTurn()
    {
        base.EndTurn();
        // SLIDING is kept past the turn so BeginTurn can continue the slide.
        if (this.state != Actor.State.SLIDING)
        {
            this.state = Actor.State.IDLE;
        }
    }

    public override void SetDanger()
    {
        if (this.awake)
        {
            base.SetDanger();
        }
    }

    public override void Hit(Tile source, bool fatal = false)
    {
        // With weaponDrop 0.3, a roll of 0.2 swaps the coin for a Room.MERCH name and resets
        // weaponDrop to 0.
        if (Rng.GetFloat(1f) < Room.weaponDrop)
        {
            Room.weaponDrop = 0f;
            this.spawned = Rng.Pick<string>(Room.MERCH);
            if (this.spawned.Contains("Shop"))
            {
                // Remove cuts from "Shop" to the end, so "AShop" becomes "A".
                this.spawned = this.spawned.Remove(this.spawned.IndexOf("Shop"));
            }
        }
        SoundManager.QueueDistSound("wood-smash", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
        this.CreateDebris(Lib.inst.mimicDebris, Lib.inst.mimicSetDebris);
        this.hitKill = true;
        this.Kill(true);
    }
}
