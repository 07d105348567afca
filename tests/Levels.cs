/*
 * Plays the Level_1 scene frame by frame and checks lemming behaviour: spawning, walking and
 * falling, abilities, blockers, explosions, bridges, bombs, hazards, the goal and the level's
 * moving objects. Most tests take the first walker from Play.Walker, which reloads the level and
 * lands it, then move it to a spot in the level. They drive it with typed commands through
 * Play.Do, one frame per command, or poll with Play.Until, which steps 0.02-second frames up to a
 * time limit. Results are read back from lemming fields, positions, animator triggers, audio
 * one-shots and the Game counters.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class Levels
{
  [Fact]
  public void Spawning_FirstAfterDelayThenOneEachDelayThenStops()
  {
    // Spawn timeline: nothing at 0.9 s, one walker at x 0 by 1.1 s, two by 3.1 s and still three
    // at 11.1 s, so spawning stops at three, the count lemmingsSpawned also reports.
    Play.Level();
    Play.Do("wait 0.9");
    Assert.Empty(Play.Walkers);
    Play.Do("wait 0.2");
    Assert.Single(Play.Walkers);
    Assert.Equal(0, Play.Walkers[0].transform.position.x, 2);
    Play.Do("wait 2");
    Assert.Equal(2, Play.Walkers.Length);
    Play.Do("wait 8");
    Assert.Equal(3, Play.Walkers.Length);
    Assert.Equal(3, Play.Get<LemmingsManager>("LemmingsManager").lemmingsSpawned);
  }

  [Fact]
  public void Walking_FlatClimbsStepFallsOffEdgeLandsTurnsAtWall()
  {
    Lemming l = Play.Walker(-2, 0);
    // At the walking speed of 2 units per second seen in the abilities test, 0.48 s carries it
    // from -2 to about -0.96, which rounds to -1 at one decimal.
    Play.Do("wait 0.48");
    Assert.Equal(-1, l.transform.position.x, 1);
    // The walk then climbs a step above y 0.29, goes off the edge past x 10 with the Falling
    // trigger, lands on the floor at y -3 with Walk, and turns at the wall near x 15.75.
    Assert.True(Play.Until(() => l.transform.position.y > 0.29f, 3));
    Assert.True(Play.Until(() => l.isFalling && l.transform.position.x > 10, 10));
    Assert.Equal("Falling", l.GetComponent<Animator>().lastTrigger);
    Assert.True(Play.Until(() => !l.isFalling, 2));
    Assert.Equal(-3, l.transform.position.y, 2);
    Assert.Equal("Walk", l.GetComponent<Animator>().lastTrigger);
    Assert.True(Play.Until(() => l.moveSpeed.x < 0, 5));
    Assert.Equal(15.75f, l.transform.position.x, 1);
  }

  [Fact]
  public void Walker_StuckCheckCarriesItOverTheMoveable()
  {
    // Collisions with Moveable objects are ignored, so only the stuck check gets it over.
    Lemming l = Play.Walker(4.8f, 0);
    float top = 0;
    // top keeps the highest y seen on any frame until the walker passes x 6.3.
    Assert.True(Play.Until(() => { top = System.Math.Max(top, l.transform.position.y); return l.transform.position.x > 6.3f; }, 3));
    // The climb ends on the step that takes its ray above the crate (0.3 high), not later.
    Assert.InRange(top, 0.3f, 0.4f);
    Assert.True(l.moveSpeed.x > 0);
  }

  [Fact]
  public void Walker_FallSpeedCappedAndOutBelowMinusTen()
  {
    Lemming l = Play.Walker(21, -3);
    float slowest = 0;
    // slowest keeps the most negative vertical velocity seen, and the loop ends once the walker is
    // deactivated after dropping out of the level, which counts it out once.
    Assert.True(Play.Until(() => { slowest = System.Math.Min(slowest, l.GetComponent<Rigidbody>().velocity.y); return !l.gameObject.activeSelf; }, 5));
    // The cap is set before the physics step adds one step of gravity.
    Assert.InRange(slowest, -9.2f, -9f);
    Assert.Equal(1, Play.Game.lemmingsOut);
  }

  [Fact]
  public void Abilities_RushJumpBlock_BlockAndThrowBombOnlyForPlainWalkers()
  {
    Lemming l = Play.Walker(-3, 0);
    // The two commands run on consecutive frames; the Block right after Rush leaves the ability at
    // Rush, since only a plain walker can block.
    Play.Do("Lemming(Clone) Rush", "Lemming(Clone) Block");
    Assert.Equal(Ability.Rush, l.ability);
    // Rush raises the speed from 2 to 4.5, and within 1.1 s the walker is plain again at speed 2.
    Assert.Equal(4.5f, l.moveSpeed.x, 2);
    Assert.True(Play.Until(() => l.ability == Ability.Walker, 1.1f));
    Assert.Equal(2, l.moveSpeed.x);

    Play.Do("Lemming(Clone) Jump");
    // The jump lifts it above y 1.5 within a second, and it ends grounded as a plain walker again.
    Assert.True(Play.Until(() => l.transform.position.y > 1.5f, 1));
    Assert.True(Play.Until(() => l.ability == Ability.Walker, 3));
    Assert.True(l.isGrounded);

    Play.Do("Lemming(Clone) Block");
    float x = l.transform.position.x;
    // The blocker stands still for a whole second, and the ThrowBomb sent to it leaves its ability
    // at Blocker.
    Play.Do("wait 1", "Lemming(Clone) ThrowBomb");
    Assert.Equal(Ability.Blocker, l.ability);
    Assert.Equal(x, l.transform.position.x);
    Assert.Contains(l.clipStop, l.audioSource.oneShots);
  }

  [Fact]
  public void BlockTrigger_TurnsWalkersComingTowardItOnly()
  {
    Lemming blocker = Play.Walker(12, -3);
    blocker.Block(true);
    Play.Do("wait 2");
    // The second spawn exists by now; placed at x 11, left of the blocker at 12 and walking toward
    // it, it must turn back before reaching x 11.5.
    Lemming toward = Play.Walkers[1], away = Play.Walkers[1];
    toward.transform.position = new Vector3(11, -3);
    Assert.True(Play.Until(() => toward.moveSpeed.x < 0, 1));
    Assert.True(toward.transform.position.x < 11.5f);

    // Turned and set at x 12.3, right of the blocker, the walker is expected to still head right
    // after 0.3 s, so the trigger does not turn a walker moving away from it.
    away.Turn();
    away.transform.position = new Vector3(12.3f, -3);
    Play.Do("wait 0.3");
    Assert.True(away.moveSpeed.x > 0);
  }

  [Fact]
  public void AllowedDirection_KeepsItWalkingIntoTheWall()
  {
    Lemming l = Play.Walker(14, -3);
    // Allowed to go right only, the walker stays pressed against the wall at about x 15.75 for 2 s
    // instead of turning; allowing left lets it turn within 0.5 s.
    Play.Do("Lemming(Clone) AllowWalkDirections Right", "wait 2");
    Assert.True(l.moveSpeed.x > 0);
    Assert.Equal(15.75f, l.transform.position.x, 1);
    Play.Do("Lemming(Clone) AllowWalkDirections Left", "wait 0.5");
    Assert.True(l.moveSpeed.x < 0);
  }

  [Fact]
  public void Explode_CountsDownOnceThenBlastsExplodablesWithinTwo()
  {
    foreach (float x in new[] { 14.5f, 14.0f })
    {
      Lemming l = Play.Walker(x, -3);
      l.AllowWalkDirections(AllowedWalkDirection.Right);
      // Blocking keeps the walker standing at x for the whole countdown.
      l.Block(true);
      Play.Do("Lemming(Clone) Explode");
      TextMeshPro countdown = l.exploder.GetComponent<LemmingExploder>().textMesh;
      string digits = string.Empty;
      // A digit is appended only when the text no longer ends with it, so each shown number counts
      // once, until the walker is deactivated by its own blast.
      Play.Until(() => { if (!digits.EndsWith(countdown.text)) digits += countdown.text; return !l.gameObject.activeSelf; }, 6);
      Assert.Equal("54321", digits);
      Assert.Contains(l.clipOhOh, l.audioSource.oneShots);
      Assert.Equal(1, GameEngineAudio.Instance.oneShots.Count(c => c == l.clipExplosion));
      Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Explosion(Clone)");
      Assert.Equal(1, Play.Game.lemmingsOut);
      // The wall is gone after the blast from 14.5 but stays after the one from 14.0, so the
      // blast's reach of two ends between these two positions.
      Assert.Equal(x > 14.25f, !Play.Active("WallExplodable"));
    }
  }

  [Fact]
  public void CancelExplode_StopsTheCountdown()
  {
    Lemming l = Play.Walker(11, -3);
    // The countdown is cancelled after one second and five more seconds pass, longer than the
    // five-digit count, yet the walker is still active.
    Play.Do("Lemming(Clone) Explode", "wait 1", "Lemming(Clone) CancelExplode", "wait 5");
    Assert.True(l.gameObject.activeSelf);
    Assert.False(l.IsExploding());
  }

  [Fact]
  public void Bridge_SevenPiecesThenWalksOn_IgnoringWalkersItWasPlacedOn()
  {
    Play.Level();
    // By 3.1 s two walkers exist; the second is put at x 0, just ahead of the builder at -0.9, and
    // given ThrowBomb before the Bridge command.
    Play.Do("wait 3.1");
    Lemming builder = Play.Walkers[0], other = Play.Walkers[1];
    builder.transform.position = new Vector3(-0.9f, 0);
    other.transform.position = new Vector3(0, 0);
    other.ThrowBomb();
    Play.Do("Lemming(Clone) Bridge");
    Assert.True(Play.Until(() => builder.ability == Ability.Walker, 10));
    Bridge[] pieces = Engine.Live<Bridge>().ToArray();
    Assert.Equal(7, pieces.Length);
    Assert.True(builder.moveSpeed.x > 0);
    // The first piece, laid where the other walker stood, ignores that walker's collider, while no
    // piece ignores the builder, which walks on afterwards.
    Assert.True(pieces[0].IsLemmingColliderIgnored(other.collisionCollider));
    Assert.DoesNotContain(pieces, p => p.IsLemmingColliderIgnored(builder.collisionCollider));
  }

  [Fact]
  public void ThrowBomb_ThrownForwardAndBlowsTheWallAway()
  {
    Lemming l = Play.Walker(15.2f, -3);
    Play.Do("Lemming(Clone) ThrowBomb");
    // The bomb appears within a second, flies forward past x 15.2 and above y -2, then is gone
    // within three seconds, taking the wall with it.
    Assert.True(Play.Until(() => Play.Active("Bomb(Clone)"), 1));
    Transform bomb = GameObject.Find("Bomb(Clone)").transform;
    Assert.True(Play.Until(() => bomb.position.x > 15.2f && bomb.position.y > -2, 1));
    Assert.True(Play.Until(() => !Play.Active("Bomb(Clone)"), 3));
    Assert.False(Play.Active("WallExplodable"));
    Assert.Equal(Ability.Bomb, l.ability);
  }

  [Fact]
  public void HazardsAndGoal_FinishEraseGoalCountedOutOnce()
  {
    Play.Level();
    // lemmingsToSpawn is raised from three to ten before the wait, and by 5.1 s w holds at least
    // three walkers.
    Play.Get<LemmingsManager>("LemmingsManager").lemmingsToSpawn = 10;
    Play.Do("wait 5.1");
    Lemming[] w = Play.Walkers;
    // w[0] goes to the hazard at x 24 and becomes a ragdoll with no collider, leaving blood; w[1],
    // turned at x -3, y 0, is erased and compares equal to null.
    w[0].transform.position = new Vector3(24, -3);
    w[1].transform.position = new Vector3(-3, 0);
    w[1].Turn();
    Assert.True(Play.Until(() => w[0].character.isRagdoll && w[1] == null, 3));
    Assert.True(w[0].collisionCollider == null);
    Assert.True(Play.Active("Blood(Clone)"));
    Assert.Equal(2, Play.Game.lemmingsOut);
    // Exploding the ragdoll afterwards leaves lemmingsOut at 2, so each walker is counted out only
    // once.
    w[0].Explode(true);
    Play.Do("wait 0.1");
    Assert.Equal(2, Play.Game.lemmingsOut);

    // Reaching the goal counts one saved and one more out, then shrinks the walker and deactivates
    // it within 0.3 s.
    Play.Do("Lemming(Clone) GoalReached true");
    Assert.Equal(1, Play.Game.lemmingsSaved);
    Assert.Equal(3, Play.Game.lemmingsOut);
    Assert.True(w[2].transform.localScale.x < 1);
    Assert.True(w[2].gameObject.activeSelf);
    Play.Do("wait 0.3");
    Assert.False(w[2].gameObject.activeSelf);
  }

  [Fact]
  public void OnGroundedCancelsExplosionAndFallsOut_EnableRagdollDropsCollider()
  {
    Lemming l = Play.Walker(11, -3);
    // OnGrounded in the frame after Explode stops the countdown; the walker then drops out of the
    // level within 15 s and is counted out.
    Play.Do("Lemming(Clone) Explode", "Lemming(Clone) OnGrounded");
    Assert.False(l.IsExploding());
    Assert.True(Play.Until(() => !l.gameObject.activeSelf, 15));
    Assert.Equal(1, Play.Game.lemmingsOut);

    // A second later the walker left in the list is the next spawn, and EnableRagdoll on it makes
    // it a ragdoll and removes its collider.
    Play.Do("wait 1", "Lemming(Clone) EnableRagdoll", "wait 0.1");
    Lemming ragdoll = Play.Walkers[0];
    Assert.True(ragdoll.character.isRagdoll);
    Assert.True(ragdoll.collisionCollider == null);
  }

  [Fact]
  public void LevelObjects_MoveablePendulumMover()
  {
    Lemming l = Play.Walker(5.2f, 0);
    Rigidbody crate = Play.Get<Rigidbody>("Moveable");
    // The walker stands by the crate for one frame and is then moved away to x 12, y -3.
    Play.Do("wait 0.02");
    l.transform.position = new Vector3(12, -3);
    // A push of 0.4 is damped below 0.01 within 0.2 s, but one given after a further 0.5 s still
    // reads 0.4 a frame later.
    crate.velocity = new Vector3(0.4f, 0);
    Play.Do("wait 0.2");
    Assert.True(crate.velocity.x < 0.01f);
    Play.Do("wait 0.5");
    crate.velocity = new Vector3(0.4f, 0);
    Play.Do("wait 0.02");
    Assert.Equal(0.4f, crate.velocity.x, 2);
    // A tilt of 5 degrees is cut to 1.5, and one of -5, which Quaternion.Euler wraps to 355, is
    // cut to -1.5, read back as 358.5.
    crate.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 5));
    Play.Do("wait 0.02");
    Assert.Equal(1.5f, crate.transform.rotation.eulerAngles.z);
    crate.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -5));
    Play.Do("wait 0.02");
    Assert.Equal(358.5f, crate.transform.rotation.eulerAngles.z);

    Assert.True(Play.Until(() => Play.Get<AudioSource>("Pendulum").isPlaying, 1));

    Mover mover = Play.Get<Mover>("Mover");
    AudioSource sound = mover.GetComponent<AudioSource>();
    // Once triggered, the mover plays its sound, is near y -8 after about 2.5 s and rests at (21,
    // -4) by about 5 s, where the sound stops and clipDone plays.
    Play.Do("Mover OnTriggered");
    Assert.True(sound.isPlaying);
    Play.Do("wait 2.48");
    Assert.Equal(-8, mover.transform.position.y, 1);
    Play.Do("wait 2.5");
    Assert.Equal(new Vector3(21, -4), mover.transform.position);
    Assert.False(sound.isPlaying);
    Assert.Contains(mover.clipDone, sound.oneShots);
  }
}
