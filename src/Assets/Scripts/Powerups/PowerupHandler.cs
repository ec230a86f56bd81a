/*
 * Runs the purchasable powerups. Static tables give each powerup's lookup name, bit price and
 * cooldown. ActivatePowerup checks bits and cooldown, records when the cooldown ends, applies the
 * effect and charges the price, then tells PurchaseUI when the button may return. Cupcake raises
 * the global speed modifier for a while and drops short-lived cupcakes above each current unit.
 * SabotageAll sabotages every upgraded defense for six seconds. OnLevelStart must run first,
 * because it finds the container and loads the prefabs that cupcakes use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerupHandler : MonoBehaviour
{
    public static Dictionary<string, Powerup> powerupDict = new Dictionary<string, Powerup>
    {
        {"Cupcake", Powerup.Cupcake },
        {"SabotageAll", Powerup.SabotageAll }
    };

    public static Dictionary<Powerup, int> prices = new Dictionary<Powerup, int>
    {
        {Powerup.Cupcake, 30 },
        {Powerup.SabotageAll, 100  }
    };

    public static Dictionary<Powerup, float> cooldowns = new Dictionary<Powerup, float>
    {
        {Powerup.Cupcake, 12 },
        {Powerup.SabotageAll, 12 }
    };
    /// <summary>
    /// Maps a powerup on cooldown to the Time.time at which the cooldown ends. A missing key means
    /// the powerup is available.
    /// </summary>
    public Dictionary<Powerup, float> currentCooldownEnds = new Dictionary<Powerup, float>();
    /// <summary>
    /// Static, so every handler shares it. It is reset to 4 at each level start.
    /// </summary>
    public static int cupcakesLeft = 4;

    private Transform container;
    private GameObject cupcakeParticleSystem;
    private GameObject cupcakePrefab;
    public void OnLevelStart()
    {
        container = GameObject.Find("World/GenericContainer").transform;
        cupcakeParticleSystem = Resources.Load<GameObject>("Particles/Cupcakes");
        cupcakePrefab = Resources.Load<GameObject>("Particles/Cupcake");

        cupcakesLeft = 4;
        // An end time of 0 refreshes the cupcake count text and lets the button come back on its
        // first check.
        PurchaseUI.ui.HandlePowerupButton(Powerup.Cupcake, 0);
    }

    public void OnLevelKill()
    {
        StopAllCoroutines();
    }




    public bool IsOffCooldown(Powerup powerup)
    {
        if (currentCooldownEnds.ContainsKey(powerup))
        {
            // An expired entry is removed here, so calling this check also clears the record.
            if (Time.time > currentCooldownEnds[powerup])
            {
                currentCooldownEnds.Remove(powerup);
                return true;
            }
            else { return false; }
        }
        else
        {
            return true;
        }

    }

    public void OverrideCooldown(Powerup powerup)
    {
        if (currentCooldownEnds.ContainsKey(powerup))
        {
            currentCooldownEnds.Remove(powerup);
        }
    }
    public void ActivatePowerup(Powerup powerup)
    {
        // If the player can't afford it or it is still cooling down, this returns without
        // recording or charging anything.
        if (GameStatus.Status.Bits < prices[powerup]) { return; }
        if (!IsOffCooldown(powerup)) { return; }

        // The cooldown is recorded before the switch. The cupcake case can still return early
        // below, leaving this entry in place without charging bits or updating the button.
        currentCooldownEnds.Add(powerup, Time.time + cooldowns[powerup]);
        switch (powerup)
        {
            case Powerup.Cupcake:
                {
                    if (cupcakesLeft <= 0) { return; }
                    // Boost is 1.7 times speed for 8 seconds.
                    StartCoroutine(AddTempSpeedBoost(1.7f, 8));
                    StartCoroutine(DropCupcakes());
                    GameStatus.Status.Bits -= prices[powerup];
                    AudioController.audioController.PlaySound("powerup");
                    cupcakesLeft--;
                    break;
                }
            case Powerup.SabotageAll:
                {
                    foreach (Defense defense in DefenseCommander.commander.defenses)
                    {
                        // Only defenses with level above 0 are affected. Ones already sabotaged
                        // get their end pushed to six seconds from now instead of a new Sabotage
                        // call.
                        if (defense != null && defense.level > 0)
                        {
                            if (!defense.sabotaged)
                                defense.Sabotage(6f, true);
                            else
                                defense.sabotageEnds = Time.time + 6f;
                        }
                    }
                    GameStatus.Status.Bits -= prices[powerup];
                    AudioController.audioController.PlaySound("powerdown");

                    break;
                }
        }
        // The UI disables the button and re-enables it once Time.time passes this end time.
        PurchaseUI.ui.HandlePowerupButton(powerup, currentCooldownEnds[powerup]);
    }

    public IEnumerator AddTempSpeedBoost(float boostMult, float duration)
    {
        // Saves the modifier so it goes back to the prior value after the wait. For example, 1.0
        // becomes 1.7 for 8 seconds, then returns to 1.0.
        float oldMod = GameStatus.Status.baseSpeedMod;
        GameStatus.Status.baseSpeedMod *= boostMult;
        yield return new WaitForSeconds(duration);
        GameStatus.Status.baseSpeedMod = oldMod;
    }
    private IEnumerator DropCupcakes() // used to set off particles and spawn cupcakes through said particles for numlets
    {
        List<GameObject> particleEmitters = new List<GameObject>();
        foreach (Unit unit in GameStatus.Status.currentUnits)
        {


            if (unit == null) { continue; }
            GameObject particle = Instantiate(cupcakeParticleSystem, container);
            // Each emitter sits 10 units above its unit's floor point. Null units are skipped.
            particle.transform.position = RoadFollower.FloorPoint(unit.transform.position) + 10 * Vector3.up;
            particleEmitters.Add(particle);

        }
        // The short wait lets each emitter produce particles before their positions are read.
        yield return new WaitForSeconds(.1f);
        List<GameObject> cupcakes = new List<GameObject>();
        foreach (GameObject particleEmitter in particleEmitters)
        {
            // Reads up to three live particles per emitter and places one cupcake at each
            // particle's position.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[3];
            particleEmitter.GetComponent<ParticleSystem>().GetParticles(particles);
            for (int i = 0; i < 3; i++)
            {
                GameObject cupcake = Instantiate(cupcakePrefab, container);
                cupcake.transform.position = particles[i].position;
                cupcakes.Add(cupcake);
            }
        }

        yield return new WaitForSeconds(3);
        // Cupcakes exist for 3 seconds.
        foreach (GameObject cupcake in cupcakes) { Destroy(cupcake); }
    }
    public enum Powerup
    {
        Cupcake = 0,
        SabotageAll = 1
    }


}
