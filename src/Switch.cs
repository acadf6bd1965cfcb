/*
 * A tile that powers a list of target tiles when it is stepped on or triggered, with its behaviour
 * chosen by its id. Map step triggers call StepTrigger, which sets covered. CheckCovered turns
 * covered into a press or a release and calls Activate or Deactivate. Switches can form a group of
 * one master and its slaves: the master's targets get power only when the master and every one of
 * its slaves are powered. The lookAt flag is shared across the group, so the camera pans to the
 * targets before the press goes through.
 */
using System.Collections.Generic;
using System.Linq;

public class Switch : Tile {
  public enum Mode {
    SOFT,
    HARD,
    KILL,
    TOGGLE,
    TIMER,
    AREA,
  }

  public enum State {
    UP,
    DOWN,
  }

  public State state;
  public bool power;
  public Mode mode;

  public int count;
  public int delay;
  public bool covered;
  public bool silent;
  public List<Tile> targets;

  public Switch master;
  public List<Switch> slaves;

  /// <summary>
  /// Maps each position that covers an area switch to its handler. It is created only for
  /// AreaSwitch, and AddTrigger needs it to be non-null.
  /// </summary>
  public Dictionary<Pos, Map.StepTrigger> triggers;

  /// <summary>
  /// Kill switches return early, so they get no step trigger and are not added to map.coverable.
  /// Every other id registers a step trigger at the switch's own position and joins coverable.
  /// </summary>
  public Switch(string id, int x, int y) : base(id, x, y, "entity") {
    state = State.UP;
    power = false;

    switch (id) {
      case "SoftSwitch":
        mode = Mode.SOFT;
        anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.softSwitchScenes, null, false);
        anim.SetScene("up");
        break;
      case "HardSwitch":
        mode = Mode.HARD;
        anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.hardSwitchScenes, null, false);
        anim.SetScene("up");
        break;
      case "SecretSwitch":
        mode = Mode.HARD;
        silent = true;
        break;
      case "KillSwitch":
        mode = Mode.KILL;
        silent = true;
        targets = new List<Tile>();
        return;
      case "AreaSwitch":
        mode = Mode.AREA;
        silent = true;
        targets = new List<Tile>();
        // An area switch is covered from each trigger position; Activate removes all of them.
        triggers = new Dictionary<Pos, Map.StepTrigger>{{ pos, StepTrigger }};
        break;
      default:
        anim.SetScene("up");
        break;
    }

    Tile.map.AddStepTrigger(pos, StepTrigger);

    targets = new List<Tile>();
    Tile.map.coverable.Add(this);
  }

  // entering is true if entering trigger, false if exiting
  public void StepTrigger(Tile t, bool entering) {
    // Area and secret switches react only to the player. Soft switches react to any tile. All
    // others react only to player-team tiles without the COLLECTIBLE prop.
    if (id == "AreaSwitch" || id == "SecretSwitch") {
      if (t == gc.player) covered = entering;
    }
    else if (id == "SoftSwitch" || (t.team == Team.PLAYER && (t.prop & Prop.COLLECTIBLE) == 0)) {
      covered = entering;
    }
  }

  /// <summary>
  /// The map handler is registered once per position; calling this again with the same position
  /// only overwrites the dictionary entry.
  /// </summary>
  public void AddTrigger(Pos p) {
    if (!triggers.ContainsKey(p)) Tile.map.AddStepTrigger(p, StepTrigger);
    triggers[p] = StepTrigger;
  }

  public void Trigger() {
    covered = true;
    CheckCovered();
  }

  /// <summary>
  /// When lookAt is set and this press would fully power the group, it pans the camera to the
  /// targets first (the master's, if this switch has none), hides the player gfx and clears lookAt
  /// for the whole group. It then returns, passing itself to LookAt as the callback.
  /// </summary>
  public override void CheckCovered() {
    if (covered && lookAt && GroupPowered(true)) {
      var theTargets = targets;
      if (targets.Count == 0 && master != null) {
        theTargets = master.targets;
      }
      // A slave with no targets of its own pans to its master's.
      if (!gc.camControl.LookedAt(theTargets)) {
        if (gc.player.gfx != null && gc.player.gfx.active) {
          gc.player.gfx.active = false;
        }
        gc.camControl.LookAt(theTargets, CheckCovered);
        propagateLookAt(false);
        return;
      }
    }

    // Staying covered does nothing after the first press; the switch must go UP before it can be
    // pressed again.
    if (covered) {
      if (state == State.DOWN) {
        return;
      }
      state = State.DOWN;
      switch (mode) {
        case Mode.TOGGLE:
          if (power) Deactivate();
          else Activate();
          break;
        // Example with delay 3: pressing powers on and sets count to 3. After release, three
        // uncovered calls take count 3→2→1→0, and the third one deactivates. A new press before
        // count reaches 0 only resets the count.
        case Mode.TIMER:
          if (count == 0) Activate();
          count = delay;
          break;
        default:
          Activate();
          break;
      }
    } else {
      if (state != State.UP) {
        state = State.UP;
        if (mode == Mode.SOFT) {
          Deactivate();
        }
        UpdateAnim();
      }
      if (mode == Mode.TIMER && count > 0) {
        count--;
        if (count == 0) Deactivate();
      }
    }
  }

  public void UpdateAnim() {
    if (anim == null) return;
    switch (mode) {
      case Mode.SOFT:
      case Mode.HARD:
        switch (state) {
          case State.UP:
            anim.SetScene("up");
            break;
          case State.DOWN:
            anim.SetScene("down");
            break;
        }
        break;
      case Mode.TOGGLE:
        if (power) anim.SetScene("down");
        else anim.SetScene("up");
        break;
    }
  }

  public void Activate() {
    power = true;

    // Hard switches latch: with the step trigger removed, they can never be released. Area
    // switches drop every registered position.
    if (mode == Mode.HARD) {
      gc.player.justTriggeredSwitch = true;
      active = false;
      Tile.map.RemoveStepTrigger(pos, StepTrigger);
    } else if (mode == Mode.AREA) {
      active = false;
      var oldPositions = triggers.Keys.ToList();
      foreach (var p in oldPositions) {
        Tile.map.RemoveStepTrigger(p, triggers[p]);
      }
    }

    // A slave also re-applies its master's power once the master is powered and all of the
    // master's slaves are.
    if (SlaveCheck()) {
      ApplyPowerState();
    }
    if (master != null && master.SlaveCheck() && master.power) {
      master.ApplyPowerState();
    }

    UpdateAnim();

    if (!silent) {
      SoundManager.QueueDistSound("switch_press", gc.player.pos.DistTo(pos));
    }
  }

  public void ApplyPowerState(bool forcePowerOff = false) {
    var powerOn = power && !forcePowerOff;
    for (int i = 0; i < targets.Count; i++) {  // Don't use foreach loop.
      targets[i].ApplyPower(powerOn);
    }
  }

  /// <summary>
  /// The master's targets are forced off while this slave still counts as powered; after power is
  /// cleared, master.SlaveCheck would fail and skip them.
  /// </summary>
  public void Deactivate() {
    if (master != null && master.SlaveCheck() && master.power) {
      master.ApplyPowerState(true);
    }

    power = false;
    if (SlaveCheck()) {
      ApplyPowerState();
    }

    UpdateAnim();

    if (!silent) {
      SoundManager.QueueDistSound("switch_press", gc.player.pos.DistTo(pos));
    }
  }

  /// <summary>
  /// If either switch already had lookAt, both end up with it. When only the new slave had it,
  /// every existing slave gets it as well.
  /// </summary>
  public void Enslave(Switch master) {
    this.master = master;
    if (master.slaves != null) master.slaves.Add(this);
    else master.slaves = new List<Switch>{this};

    if (master.lookAt) lookAt = true;
    else if (lookAt) {
      master.lookAt = true;
      if (master.slaves != null) master.slaves.ForEach(s => s.lookAt = true);
    }
  }

  public void propagateLookAt(bool value) {
    lookAt = value;
    if (master != null) {
      master.lookAt = value;
      master.slaves.ForEach(s => s.lookAt = value);
    } else if (slaves != null) {
      slaves.ForEach(s => s.lookAt = value);
    }
  }

  public bool SlaveCheck() {
    if (slaves == null) return true;
    foreach (var slave in slaves) {
      if (!slave.power) return false;
    }
    return true;
  }

  /// <summary>
  /// With activating true, this switch's own power is ignored. Example: master on, slaves A (this,
  /// off) and B (on) gives true; with B off it gives false.
  /// </summary>
  public bool GroupPowered(bool activating) {
    if (power || activating) {
      if (master != null) {
        if (master.power) {
          foreach (var slave in master.slaves) {
            if (activating && slave == this) continue;
            if (!slave.power) return false;
          }
        } else return false;
      } else if (slaves != null) {
        foreach (var slave in slaves) {
          if (!slave.power) return false;
        }
      }
      return true;
    }
    return false;
  }
}
