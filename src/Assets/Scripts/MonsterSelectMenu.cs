/*
 * One monster entry in the bestiary list: it shows the preset icon or a question mark by its
 * unlock flag, and a click opens or closes the shared stats panel and records itself on the list.
 */
using UnityEngine;

public class MonsterSelectMenu : MonoBehaviour
{
    public int monsterId;
    private UIButton button;
    public EnemyStatsContainer enemyStatsContainer;

    private EnemyPresetsManager enemyPresetsManager;
    private MonstersListContainer monsterListContainer;

    private bool isUnlocked = false;

    public void Initialize(EnemyPresetsManager enemyPresetsManager, MonstersListContainer monsterListContainer)
    {
        this.enemyPresetsManager = enemyPresetsManager;
        this.monsterListContainer = monsterListContainer;
    }

    // Use this for initialization
    void Awake()
    {
        button = GetComponent<UIButton>();
        // Falls back to loading the manager from Resources when Initialize has not supplied one
        // yet.
        if (enemyPresetsManager == null)
        {
            enemyPresetsManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
        }

    }

    void Start()
    {
        EnemyPreset preset = enemyPresetsManager.GetPreset(monsterId);

        //Display image
        if (isUnlocked)
        {
            button.normalSprite2D = preset.icon;
        }
        else
        {
            button.normalSprite2D = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("enemy_questionmark");
        }

    }

    public void MonstrerClick()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        EnemyPreset preset = enemyPresetsManager.GetPreset(monsterId);

        if (isUnlocked)
        {
            enemyStatsContainer.FillOpen(preset, null);
        }
        else
        {
            enemyStatsContainer.Close();
        }


        // Recorded even for locked entries; the list checks GetUnlocked before reopening the stats
        // panel.
        monsterListContainer.lastMonsterClicked = this;
    }

    public void SetUnlocked(bool value)
    {
        isUnlocked = value;
    }

    public bool GetUnlocked()
    {
        return isUnlocked;
    }

}
