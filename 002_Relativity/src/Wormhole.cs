/*
 * A wormhole is a game object linked to a partner end through an ObjectLink. Objects that hit a
 * wormhole that is not an end are moved to the partner's position. Projectiles and passing mass
 * wear down massRemaining until the wormhole destroys itself and its partner. The link index and
 * end flag are saved after the base data and read back in the same order. Alien-owned wormholes
 * that are not ends are counted as defence wormholes on load and uncounted on destroy. Each update
 * runs the base update and then the calming-wave effect.
 */
using System;
using UnityEngine;
using System.IO;

public class Wormhole : RelativityObject
{
    public const float FULL_DAMP_RADIUS = 220.0f;
    public const float MAX_DAMP_RADIUS = 400.0f;
    public const float MAX_DAMP_PERC = 0.4f;
    public const float TIME_BETWEEN_EFFECTS = 2.5f;

    protected ObjectLink linkedWormhole;
    public bool isEnd;
    protected float massRemaining;
    public float waveEffectTimer;
    /// <summary>
    /// Flags set by other objects during a frame; UpdateWaves reads them and then clears them, so
    /// they must be set again every frame.
    /// </summary>
    public bool[] calmingWaves = new bool[2]; // Are any objects calming waves

    public Wormhole()
        : base()
    {
        type = ObjectType_Wormhole;
        Mass = 1.5f;
        linkedWormhole = new ObjectLink(null);
        isEnd = false;
        Radius = 7;
        // Mass budget: the wormhole is destroyed once this drops below zero.
        massRemaining = 2;

        maxEffectZoom = 1000;
        falloffZoom = 1000;

        calmingWaves[0] = false;
        calmingWaves[1] = false;
        // Starting at -1 makes the first frame with calming waves fire an effect at once.
        waveEffectTimer = -1;
    }

    public ObjectLink LinkedWormhole { get { return linkedWormhole; } set { linkedWormhole = value; } }
    public bool IsEnd { get { return isEnd; } set { isEnd = value; } }

	public override void SaveObjectData(StringWriter sw)
    {
        base.SaveObjectData(sw);
        // The link index is written before isEnd, and LoadObjectData reads them in the same order.
        HelperFunctions.Write(sw, linkedWormhole.Index);
        HelperFunctions.Write(sw, isEnd);
    }

    public override void LoadObjectData(TextReader sr)
    {
        base.LoadObjectData(sr);
        string line = sr.ReadLine();
        linkedWormhole.Index = Convert.ToInt32(line);
        line = sr.ReadLine();
        isEnd = Convert.ToBoolean(line);

        // This increment is matched by the decrement in Destroy.
        if (!IsEnd && ownerGod == God.GOD_ALIEN)
        {
            game.Gods[ownerGod].NumDefenceWormholes++;
        }
    }

    public override void FixLinks()
    {
        // LoadObjectData sets only the link's index; FixLink on that link runs here, before the
        // base links are fixed.
        linkedWormhole.FixLink();
        base.FixLinks();
    }

    /// <summary>
    /// Calls the base Destroy directly, so destroying the partner does not call back into this
    /// class's Destroy and bounce between the two ends.
    /// </summary>
    public void NonVirtualDestroy(bool bAddParticles)
    {
        base.Destroy(bAddParticles);
    }

    public override void Destroy(bool bAddParticles)
    {
        if (linkedWormhole.AsWormhole() != null)
        {
            linkedWormhole.AsWormhole().NonVirtualDestroy(bAddParticles);
        }

        if (ownerGod == God.GOD_ALIEN && !IsEnd)
        {
            game.Gods[ownerGod].NumDefenceWormholes--;
        }

        base.Destroy(bAddParticles);
    }

    protected override RenderObject CreateRenderObject()
    {
        return new RenderObject_Wormhole(this);
    }

    public override void HitByProjectile(Projectile Proj)
    {
        if (isEnd)
        {
            return;
        }

        if (Proj.OwnerGod == ownerGod)
        {
            return;
        }

        // For example, damage 100 removes 0.5 per hit, so starting from 2 the fourth hit leaves
        // exactly 0 and the fifth, at -0.5, destroys the wormhole.
        massRemaining -= 0.005f * Proj.Damage;
        if (massRemaining < 0)
        {
            Destroy(true);
        }
    }

    public void HitObject(RelativityObject obj)
    {
        // End wormholes and unlinked wormholes do not teleport.
        if (isEnd || linkedWormhole.AsWormhole() == null)
        {
            return;
        }

        obj.Position = linkedWormhole.AsWormhole().Position;

        if (obj.Type == ObjectType_RobotBase)
        {
            // Setting -1 and then subtracting the base's mass always leaves a negative value, so
            // the wormhole is destroyed below.
            massRemaining = -1;  // Will destroy linked end too
              obj.Velocity *= 1.4f;	// Eject really fast
        }
         // For example, an object of mass 1.5 leaves 0.5 of the starting 2, and a second one takes
         // it to -1, which destroys the wormhole.
         massRemaining -= obj.Mass;
        
        if (massRemaining < 0)
        {
            Destroy(true);
        }
    }

    public void DoWaveEffect()
    {
        Explosion.Create(Position3D, Vector3.zero, Explosion.Type.SlowdownReverse);
    }

    public void UpdateWaves(float gameTime)
    {
        if (calmingWaves[0] || calmingWaves[1])
        {
            // The timer counts down only while a calming flag is set and fires every
            // TIME_BETWEEN_EFFECTS seconds. It is reset even when the effect is skipped because
            // the wormhole is off screen.
            waveEffectTimer -= gameTime;

            if (waveEffectTimer < 0)
            {
                if (IsVisible()) // Only create particles when visible
                {
                    DoWaveEffect();
                }
                waveEffectTimer = TIME_BETWEEN_EFFECTS;
            }
        }

        // The tip is requested on every frame that an alien wormhole has its first flag set.
        if (ownerGod == God.GOD_ALIEN && calmingWaves[0])
        {
            game.MainScreen.Tip(10);
        }

        calmingWaves[0] = false;
        calmingWaves[1] = false;
    }

    public override void Update(RelativityObject objectListHead, float gameTime)
    {
        base.Update(objectListHead, gameTime);

        UpdateWaves(gameTime);
    }
}
