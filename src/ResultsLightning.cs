using DigitalRuby.ThunderAndLightning;
using UnityEngine;

/// <summary>
/// Fires lightning bolts between two points through the LightningBoltScript on the same GameObject.
/// </summary>
public class ResultsLightning : MonoBehaviour
{

    public LightningBoltScript m_lightningBoltScript;

    public LightningBolt Bolt;

    // init
    private void Awake()
    {
        m_lightningBoltScript = this.gameObject.GetComponent<LightningBoltScript>();

    }

    public void MakeLightning(Vector3 _start, Vector3 _end, float _delay)
    {
        // this parameter defines how many highly visible bolts to create.
        int boltCt = 1;

        // more intense bolts will need some variation in timing
        float boltLifetime = Random.Range(0.1f, 0.25f);  // BALANCE short for more crackle, long for subtlety, keep a small range to avoid sheets of lightning

        var startDelay = _delay;                           // To offset starting an animation.

        // Random generator seed needed when calling method multiple times
        int seed = Random.Range(10, 200000);
        System.Random rng = new System.Random(seed);

        Vector3 startPos = _start;
        Vector3 endPos = _end;

        var generations = 6;                        // BALANCE high: realistic, low: schematic
        var chaosFactor = 0.20f;                     // BALANCE smooth lines << 0.2 << jagged lines
        var trunkWidth    = 1.0f;                    // BALANCE resemblance to a single frame from realistic lighting
        var glowIntensity = 0.1f;                    // BALANCE no glow ^= -------- << ==== highly visible intensity
        var glowWidthMult = 4.0f;                    // BALANCE realistic: 2 .. 4 :schematic
        var forkedness = 0.5f;                       // BALANCE 0 shows a single illuminated line
        var growthMult = 0f;
        var minLifetime = 1f / 30f;                                   // BALANCE higher(30) iteresting live lightning, lower(15) fizzle effect
        var lifeTimeRandomFactorMin = 0.8f;          // BALANCE a good mix between fizzling and lively lightning shapes
        var lifeTimeRandomFactorMax = 1.2f;

        var fadePercent = 0.15f;                     // BALANCE 'see through' looking lighting. To avoid "laserbeam" look on long flashes and smooth "shut off" like in real lightning!

        // Never shorter than one thirtieth of a second, so a bolt shows for at least a frame or
        // two.
        var lifeTime = Mathf.Max(minLifetime, boltLifetime / boltCt); // calculate single bolt lifetime
        // spawn lightning
        for (int i = 0; i < boltCt; i++)
        {
            // propeties of the bolt
            var parameters =
                new LightningBoltParameters
            {
                Start = startPos,
                End = endPos,
                Generations = generations,
                LifeTime = (i == 0) ?
                    lifeTime :                // first bolt has the specified livetime, for defined start-crack-sync
                    lifeTime   // all other bolts will be shortened for audtitive effect
                        *
                        ((float)rng.NextDouble()                     // 20% random factor
                            * (lifeTimeRandomFactorMax - lifeTimeRandomFactorMin)
                            + lifeTimeRandomFactorMin),
                Delay = startDelay,
                ChaosFactor = chaosFactor,
                TrunkWidth = trunkWidth,
                GlowIntensity = glowIntensity,
                GlowWidthMultiplier = glowWidthMult,
                Forkedness = forkedness,
                Random = rng,
                FadePercent = fadePercent,
                GrowthMultiplier = growthMult
            };

            Bolt = m_lightningBoltScript.CreateLightningBolt(parameters); // fire
            // Each following bolt starts 0.4 to 1.2 lifetimes after the previous one.
            startDelay = startDelay + lifeTime * ((float)rng.NextDouble() * 0.8f + 0.4f); // next possible start
        }
    }
}
