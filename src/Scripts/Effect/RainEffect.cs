/*
 * Runs turn-based rain weather, but only when Init gets the rock environment. Init spawns the rain
 * and thunder objects under this component and starts a rain phase. OnEndRound is meant to run
 * once per round and swaps between rain lasting tourA rounds and a dry pause lasting tourD rounds.
 * Each rainy round strips specials from regular cells within a screen-width range of the player,
 * and a hit plays thunder and charges the boss's generator. A separate 3–4 round countdown,
 * running while the generator boss lives, also charges that generator, panning the camera there
 * and back. Update keeps the rain on the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RainEffect : MonoBehaviour {
    public GameObject RainPrefab;
    public GameObject ThunderPrefab;

    /// <summary>
    /// Reused buffer: cleared and refilled on every prepareToRemoveSpecial call, holding each
    /// qualifying cell once.
    /// </summary>
    private List<Cell> cellArry = new List<Cell>();

    private GameLogic gameLogic;

    private GameObject rain;
    private GameObject thunder;

    private Cell.ENVIROTYPE enviro;

    private ParticleSystem rainParticle;

    private ParticleSystem splashParticle;

    private ParticleSystem thunderParticle;
    /// <summary>
    /// Lengths, in rounds, of the rainy phase (tourA) and the dry phase (tourD).
    /// </summary>
    private int tourA = 4, tourD = 8;

    /// <summary>
    /// toursCnt counts down the current phase; generatorTurnsCnt counts down to the next generator
    /// charge.
    /// </summary>
    private int toursCnt, generatorTurnsCnt;
    /// <summary>
    /// True during the rainy phase, false during the dry pause.
    /// </summary>
    private bool active;

    private bool blend;
    private float toAplha;
    private float fromAplha;

    private float timeBlend;

    public void Init(GameLogic game, Cell.ENVIROTYPE e) {
        enviro = e;

        active = true;
        // Disabled by default so Update never runs for other environments; only the rock branch
        // turns it back on.
        enabled = false;


        gameLogic = game;

        if (enviro == Cell.ENVIROTYPE.E_ROCK) {
            enabled = true;

            rain = Instantiate(RainPrefab);
            rain.transform.parent = transform;
            rain.transform.localPosition = Vector3.zero;
            rainParticle = rain.GetComponentInChildren<ParticleSystem>(); 
            splashParticle = rainParticle.transform.GetChild(0).GetComponent<ParticleSystem>(); 
            // active was set true just above, so the rain object starts visible.
            rain.SetActive(active);

            thunder = Instantiate(ThunderPrefab);
            thunder.transform.parent = transform;
            thunder.transform.localPosition = Vector3.zero;
            thunderParticle = rain.GetComponentInChildren<ParticleSystem>(); 
            thunder.SetActive(false);

            // The first rain phase lasts tourA rounds.
            toursCnt = tourA;
            ResetGeneratorTurns();
            MonoBehaviourSingleton<SndManager>.Instance.PlayRain(true);
        }
    }

    public void ResetGeneratorTurns() {
        generatorTurnsCnt = UnityEngine.Random.Range(3, 5);
    }

    public void PlayThunder() {
        thunder.SetActive(false);
        thunder.SetActive(true);
        thunderParticle.Play();

        MonoBehaviourSingleton<SndManager>.Instance.PlayThunder();
    }
    
    public void OnEndRound()
    {
        if (enviro != Cell.ENVIROTYPE.E_ROCK)
            return;

        // The generator countdown only ticks while generators exist and the generator boss exists
        // and is not dead.
        if (gameLogic.generatorManager.generators.Count > 0 &&
            gameLogic.generatorManager.boss &&
            !gameLogic.generatorManager.boss.IsDeath())
        {
            generatorTurnsCnt--;
            if(generatorTurnsCnt <= 0)
            {
                ResetGeneratorTurns();
                prepareToChargeGenerator();
            }
        }

        if (active)
        {
            // The decrement is undone while any of the three bosses exists, so rain never ends
            // during a boss fight, e.g. 4 with a pylon boss stays 4.
            toursCnt--;
            if (gameLogic.pylonManager.boss != null)
                toursCnt++;
            else if (gameLogic.generatorManager.boss != null)
                toursCnt++;
            else if (gameLogic.feralOgreBoss != null)
                toursCnt++;

            if (toursCnt <= 0)
            {
                toursCnt = tourD;
                // Update only follows the camera while active, so the rain stays parked at this
                // position for the dry phase.
                rain.transform.position = Declarations.TRASH;

                active = false;
                MonoBehaviourSingleton<SndManager>.Instance.PlayRain(false);
            }
            else {
                // Still raining: clear specials around the player's current cell.
                prepareToRemoveSpecial(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X,
                   MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y);
            }
        }
        else if (!active)
        {
            // Dry phase: after tourD (8) rounds rain resumes, and Update moves the rain back onto
            // the camera next frame.
            toursCnt--;
            if (toursCnt <= 0)
            {
                active = true;
                toursCnt = tourA;

                MonoBehaviourSingleton<SndManager>.Instance.PlayRain(true);
            }
        }
    }

    private void Update() {
        if (rain == null)
            return;

        if (active)
        {
            // Both effects sit 4 units behind the camera along z.
            rain.transform.position = Camera.main.transform.position - new Vector3(0, 0, 4);
            thunder.transform.position = Camera.main.transform.position - new Vector3(0, 0, 4);
        }

        if (blend)
        {
            // At 30.5 times real time, timeBlend reaches 1 after about 0.033 seconds.
            timeBlend += Time.deltaTime * 30.5f;

            float v = Mathf.Lerp(fromAplha, toAplha, timeBlend);

            if (timeBlend >= 1)
            {
                blend = false;
            }
        }
    }

    private void prepareToRemoveSpecial(int x, int y)
    {
        cellArry.Clear();

        // The screen's world-space width divided by the cell width, truncated, gives the search
        // range in cells. For example, a 10-unit-wide view with 1-unit cells gives a range of 10.
        var origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
        var worldSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        var diff = worldSize.x - origin.x;
        var range = (int)(diff / Declarations.WIDTH_CELL);

        // The callback only collects cells and returns false for every cell.
        gameLogic.GetCellsInRange(x, y, range, (c) =>
        {
            addToProperList(c);
            return false;
        });

        bool anyHasSpecial = false;
        Cell cell = null;
        for (int i = 0; i < cellArry.Count; i++)
        {
            cell = cellArry[i];
            var removed = cell.RemoveSpecial();
            if (removed)
                gameLogic.pylonManager.OnRemoveSpecial(cell);
            
            // Latches true on the first removal, while the loop still strips specials from every
            // remaining cell.
            if (!anyHasSpecial)
                anyHasSpecial = removed;
        }

        if (anyHasSpecial)
        {
            PlayThunder();
            // Thunder was already played here, so the non-effect branch is used; it still pans the
            // camera to the generator and back.
            prepareToChargeGenerator(false);
        }
    }

    public void prepareToChargeGenerator(bool playEffect = true)
    {
        // Needs at least one generator and a generator boss; the generator charged is the one in
        // the boss's zone.
        if (gameLogic.generatorManager.generators.Count > 0
            && gameLogic.generatorManager.boss)
        {
            var zoneId = gameLogic.generatorManager.FindZoneId(gameLogic.generatorManager.boss.cell);
            // Only zone ids above zero are used.
            if (zoneId > 0)
            {
                var generator = gameLogic.generatorManager.FindGenerator(zoneId);
                // Skipped when no generator is found for the zone or it is already at max level.
                if (generator && !generator.IsMaxLevel())
                {
                    // Raises the light level by one, passing 0.25f as the second argument.
                    generator.SetLevel(generator.lightLevel + 1, 0.25f);
                    if (playEffect)
                    {

                        ResetGeneratorTurns();
                        // Input stays off through the whole chain: a 2-second pan to the
                        // generator, thunder, a 0.5-second wait, then a 2-second pan back to the
                        // player. Only the last callback re-enables input.
                        MonoBehaviourSingleton<InputController>.Instance.enabled = false;

                        gameLogic.CenterCam.CustomMove(generator.transform.position, 2f, () =>
                        {
                            PlayThunder();
                    gameLogic.InvokeAfterTime(0.5f, () =>
                    {
                        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2f, () =>
                        {
                            MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                        });
                    });
                });
                    }
                    else
                    {
                        // Same camera sequence as above, without the thunder.
                        ResetGeneratorTurns();
 
                        MonoBehaviourSingleton<InputController>.Instance.enabled = false;
                        gameLogic.CenterCam.CustomMove(generator.transform.position, 2f, () =>
                        {
                            gameLogic.InvokeAfterTime(0.5f, () =>
                            {
                                MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2f, () =>
                                {
                                    MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                                });
                            });
                        });
                    }
                }
            }
        }
    }

    private void addToProperList(Cell c) {
        // Accepts only non-null, regular-type, non-ghost-locked cells, skipping duplicates.
        if (c != null && c.IsRegularType() && !c.isGhostLock && !cellArry.Contains(c))
            cellArry.Add(c);
    }

    /// <summary>
    /// Hides or shows only the rain particle object; this does nothing if Init never created rain.
    /// </summary>
    public void StartBlend(bool off)
    {
        if (rainParticle != null) 
            rainParticle.gameObject.SetActive(!off);
    }
}
