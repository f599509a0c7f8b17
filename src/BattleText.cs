/*
 * Fills the battle screen's stat labels for both fighters. Player values come from the shared
 * Manager and enemy values from the Enemy component on the same GameObject, and ReloadStats writes
 * each one as a Russian caption followed by the number.
 */
using UnityEngine;
using TMPro;

public class BattleText : MonoBehaviour
{
    /// <summary>
    /// Taken from Manager.instance in Start, so ReloadStats works only after Start has run.
    /// </summary>
    private Manager manager;
    private Enemy enemy;

    [SerializeField] private TMP_Text playerLvl;
    [SerializeField] private TMP_Text playerStr;
    [SerializeField] private TMP_Text playerDex;
    [SerializeField] private TMP_Text playerCon;
    [SerializeField] private TMP_Text playerAcc;

    [SerializeField] private TMP_Text enemyLvl;
    [SerializeField] private TMP_Text enemyStr;
    [SerializeField] private TMP_Text enemyDex;
    [SerializeField] private TMP_Text enemyCon;
    [SerializeField] private TMP_Text enemyAcc;

    

    private void Awake()
    {
        enemy = GetComponent<Enemy>();
    }

    void Start()
    {
        manager = Manager.instance;
        // The half-second delay lets Enemy.Start roll the enemy's level and stats before they are
        // shown, since Unity does not fix the order of Start calls between components.
        Invoke("ReloadStats", 0.5f);
    }

    public void ReloadStats()
    {
        playerLvl.text = "Уровень: " + manager.ReturnLevel().ToString();
        playerStr.text = "Сила: " + manager.strength.ToString();
        playerDex.text = "Ловкость: " + manager.dexterity.ToString();
        playerCon.text = "Живучесть: " + manager.constitution.ToString();
        playerAcc.text = "Точность: " + manager.accuracy.ToString();

        enemyLvl.text = "Уровень: " + enemy.lvl.ToString();
        enemyStr.text = "Сила: " + enemy.strength.ToString();
        enemyDex.text = "Ловкость: " + enemy.dexterity.ToString();
        enemyCon.text = "Живучесть: " + enemy.constitution.ToString();
        enemyAcc.text = "Точность: " + enemy.accuracy.ToString();
    }
}
