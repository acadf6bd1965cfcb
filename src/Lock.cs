/*
 * A lock tile occupies its own cell and flags the floor tile beneath it as a wall. It also
 * registers a step trigger on each neighbouring cell that has a tile. When a KEY or KEY_WOOD
 * follower enters one of those cells, Open frees the cell, clears the wall flag and removes the
 * same triggers.
 */
using System;
using System.Collections.Generic;

public class Lock : Tile
{
    public enum State
    {
        UP,
        DOWN
    }

    public Lock.State state;

    public bool powered;

    public bool covered;

    public Lock(string id, int x, int y) : base(id, x, y, "entity")
    {
        base.prop |= (Tile.Prop.FIRE_PROOF | Tile.Prop.PLAYER_IGNORE);
        // Entering the cell in occupied blocks it until Open removes the entry.
        Tile.map.occupied[this.pos] = this;
        Pos neighbor;
        for (int i = 0; i < Tile.DIRS.Length; i++)
        {
            neighbor = this.pos.Dir(Tile.DIRS[i], 1);
            // Triggers go only on neighbours that have a tile; Open repeats this check so every
            // added trigger is removed.
            if (Tile.map.tiles.ContainsKey(neighbor))
            {
                Tile.map.AddStepTrigger(neighbor, this.StepTrigger);
            }
        }
        this.anim = Tile.map.AddAnim(this.renderer, this.depthSorter, Lib.inst.lockScenes, "up", false, 0);
        Tile wall = null;
        Tile.map.tiles.TryGetValue(this.pos, out wall);
        if (wall != null)
        {
            wall.prop |= Tile.Prop.WALL;
        }
    }

    public void StepTrigger(Tile t, bool entering)
    {
        if (entering && t is Follower && ((t as Follower).type == Follower.Type.KEY || (t as Follower).type == Follower.Type.KEY_WOOD))
        {
            // Open runs before the key is hit, and the hit passes fatal as true.
            this.Open();
            (t as Follower).Hit(this, true);
        }
    }

    private void Open()
    {
        Tile.map.occupied.Remove(this.pos);
        this.anim.SetScene("open", false, string.Empty, null);
        SoundManager.QueueDistSound("door_unlock", Tile.gc.player.pos.DistTo(this.pos), string.Empty, 1f);
        this.depthSorter.zPos = 2f;
        this.state = Lock.State.DOWN;
        Tile wall = null;
        Tile.map.tiles.TryGetValue(this.pos, out wall);
        if (wall != null)
        {
            wall.prop &= ~Tile.Prop.WALL;
        }
        for (int i = 0; i < Tile.DIRS.Length; i++)
        {
            Pos neighbor = this.pos.Dir(Tile.DIRS[i], 1);
            if (Tile.map.tiles.ContainsKey(neighbor))
            {
                Tile.map.RemoveStepTrigger(neighbor, this.StepTrigger);
            }
        }
        // Shadows are rechecked only after WALL has been cleared from the floor.
        base.CheckWallShadows();
    }
}
