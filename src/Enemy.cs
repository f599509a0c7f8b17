/*
 * Runs one battle against a farm creature chosen by Manager.typeEnemy. Start sets the creature's
 * kind, name and level, spreads stat points at random, and derives health, damage, crit chance and
 * attack speed. It then starts a countdown coroutine whose loop makes the enemy attack every few
 * seconds. The player fills a punch meter by clicking; a full meter rolls damage through
 * Manager.GetDamage and plays an attack, and TakeDamage later applies that stored hit. When either
 * side reaches zero health the battle ends, experience is paid out and the TraningZone scene
 * loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour
{
    public enum EnemyType
    {
        Chicken,
        Cock,
        Goose,
        Pig,
        Farmer
    }

    public EnemyType enemyType;

    [SerializeField] private Animator anim;
    [SerializeField] private Animator playerAnim;
    [SerializeField] private AudioSource winSound;
    [SerializeField] private AudioSource loseSound;
    [SerializeField] private AudioSource startSound;
    [SerializeField] private AudioSource[] battleMusic;
    [SerializeField] private Transform playerTransform;
    [SerializeField] private GameObject endBattleMenu; 
    [SerializeField] private TMP_Text endBattleText;
    [SerializeField] private TMP_Text priseText;
    [SerializeField] private GameObject startBattleMenu; 
    [SerializeField] private TMP_Text startBattleText;
    [SerializeField] private GameObject winGameMenu;

    [SerializeField] private GameObject firstLoseMenu;
    [SerializeField] private GameObject firstBattleMenu;
    [SerializeField] private TMP_Text nameEnemy;


    //Характеристики 

    private float health;
    /// <summary>
    /// Punch meter: grows by Manager.penetration per click, drains at resistValue per second, and
    /// fires a player attack on reaching maxPunchValue.
    /// </summary>
    private float currentPunchValue;
    /// <summary>
    /// Seconds taken off both bounds of the enemy's attack wait; stays 0 when dexterity is 0.
    /// </summary>
    private float waitingAttack;
    /// <summary>
    /// Percent chance, out of 100, that an enemy hit is a triple-damage crit.
    /// </summary>
    private float critRate;

    /// <summary>
    /// Defaults used only while the matching stat is 0; Start overwrites them otherwise.
    /// </summary>
    private float maxHealth = 15f;
    private float maxPunchValue = 20f;
    private float resistValue = 2f;

    private float minDamage = 1f;
    private float maxDamage = 2f;

    public int lvl;
    public int strength;
    public int dexterity;
    public int accuracy;
    public int constitution;

    private Manager manager;

    private bool isBattle;

    private Coroutine currentCoroutine;

    /// <summary>
    /// Damage rolled by ClickAttack and held, with takeCrit, until TakeDamage applies it.
    /// </summary>
    private float currentTakeDamage;
    private bool takeCrit;


    [SerializeField] private GameObject damageText;

    [SerializeField] private Slider enemyHealthBar;
    [SerializeField] private Slider playerHealthBar;
    [SerializeField] private Slider kickValueBar;

    [SerializeField] private GameObject[] zones;

    // Start is called before the first frame update
    void Start()
    {
        manager = Manager.instance;

        switch (manager.typeEnemy)
        {
            case 0:
                enemyType = EnemyType.Chicken;
                nameEnemy.text = "Цыпа";
                // Enemy level is one below the player's but never below the kind's floor: a level
                // 4 player meets a level 3 chicken but a level 7 pig.
                lvl = manager.lvl > 1 ? manager.lvl - 1 : 1;
                break;

            case 1:
                enemyType = EnemyType.Cock;
                nameEnemy.text = "Петушок";
                lvl = manager.lvl > 3 ? manager.lvl - 1 : 3;
                break;

            case 2:
                enemyType = EnemyType.Goose;
                nameEnemy.text = "Гусёна";
                lvl = manager.lvl > 5 ? manager.lvl - 1 : 5;
                break;

            case 3:
                enemyType = EnemyType.Pig;
                nameEnemy.text = "Пятачок";
                lvl = manager.lvl > 7 ? manager.lvl - 1 : 7;
                break;

            case 4:
                enemyType = EnemyType.Farmer;
                nameEnemy.text = "Дядя Фёдор";
                lvl = manager.lvl > 8 ? manager.lvl - 1 : 8;
                break;

        }

        anim.SetInteger("type", (int)enemyType);
        RandomStatsFromLvl();

        #region STATS

        if (accuracy > 0)
        {
            // Accuracy 5 gives critRate 20, so 20 of the 100 possible rolls crit.
            critRate = 4 * accuracy;
        }

        if (constitution > 0)
        {
            // Constitution 3 gives 75 maximum health.
            maxHealth = 25 * constitution;
        }

        if (strength > 0)
        {
            // Strength 3 gives hits of 4 to 8 before any crit.
            minDamage = 1 + strength;
            maxDamage = 2 + (strength * 2);
        }

        if (dexterity > 0)
        {
            // Each dexterity point shortens the gap between enemy attacks by 0.15 s; dexterity 10
            // gives 1.5, so waits fall to 1 to 2.5 s. Only the first 16 points count, so the
            // shortest wait stays 0.1 s.
            waitingAttack = 0;
            for (int i = 0; i < dexterity && i < 16; i++)
            {
                waitingAttack += 0.15f;
            }
        }

        health = maxHealth;

        currentPunchValue = 0;

        #endregion

        RandomSelectedZone();

        endBattleText.text = string.Empty;
        priseText.text = string.Empty;
        endBattleMenu.SetActive(false);
        startBattleMenu.SetActive(false);
        winGameMenu.SetActive(false);
        firstLoseMenu.SetActive(false);
        firstBattleMenu.SetActive(false);

        isBattle = false;
        // Picks one battle track at random; battleMusic needs at least one entry or the index
        // fails.
        battleMusic[Random.Range(0, battleMusic.Length)].Play();
        StartBattle();
    }

    void Update()
    {
        if (isBattle)
        {
            // With the default penetration of 1.3 and a drain of 2 per second, the player needs
            // more than about 1.5 clicks per second to gain; 16 quick clicks fill the 20-point
            // meter.
            currentPunchValue -= Time.deltaTime * resistValue;
            currentPunchValue = Mathf.Max(currentPunchValue, 0);

            if (Input.GetMouseButtonDown(0))
            {
                ClickAttack();
            }
        }

        // Bars refresh every frame, including before the countdown ends and after the battle is
        // over.
        ReloadBars();
    }

    public void GoToZone(string nameZone) 
    {
        SceneManager.LoadScene(nameZone);
    }

    //Конец битвы
    public void EndBattle(bool win)
    {
        // Stopping the running coroutine ends the enemy's attack loop before the end sequence
        // begins.
        StopCoroutine(currentCoroutine);
        currentCoroutine = StartCoroutine(EndBattleRoutine(win));
    }

    private IEnumerator EndBattleRoutine(bool win)
    {
        yield return new WaitForSeconds(2f);
        endBattleMenu.SetActive(true);

        if (win)
        {
            winSound.Play();

            // A level 3 win pays 600 exp.
            int exp = 200 * lvl;
            endBattleText.text = "Вы победили!";
            priseText.text = "Награда за победу: " + exp.ToString() + " опыта.";

            manager.exp += exp;

            // Beating the farmer for the first time adds a click-to-continue step and shows the
            // game-won menu before the final click returns to the training zone.
            if (enemyType == EnemyType.Farmer && !manager.theEndGame)
            {
                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
                yield return new WaitForSeconds(1f);
                manager.theEndGame = true;
                endBattleMenu.SetActive(false);

                winGameMenu.SetActive(true);
                manager.health = manager.maxHealth;
                StopCoroutine(currentCoroutine);
            }
        }
        else
        {
            loseSound.Play();

            // Integer division: a level 2 loss pays 400 / 3 = 133 exp.
            int exp = 200 * lvl / 3;
            endBattleText.text = "Битва проиграна!";
            priseText.text = "Утешительный приз: " + exp.ToString() + " опыта.";

            manager.exp += exp;

            // First loss only: after a click, the end menu gives way to firstLoseMenu, and
            // manager.firstLose keeps it from appearing again.
            if (!manager.firstLose)
            {
                yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
                endBattleMenu.SetActive(false);

                yield return new WaitForSeconds(1f);
                firstLoseMenu.SetActive(true);
                manager.firstLose = true;
            }
        }
        

        // Every outcome ends here: one more click restores the player's health to full and loads
        // TraningZone.
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        manager.health = manager.maxHealth;
        SceneManager.LoadScene("TraningZone");
    }

    //Случайным образом распределяются характеристики соперника
    private void RandomStatsFromLvl()
    {
        strength = 0;
        dexterity = 0;
        constitution = 0;
        accuracy = 0;

        // Four points per level, with each stat able to rise while it is at most lvl + 2, so
        // capped at lvl + 3. Level 2 spreads 8 points with no stat above 5. The caps leave room
        // for more points than are given, so every point can be placed.
        int stat = lvl * 4;
        
        while (stat > 0)
        {
            // The int upper bound 5 is excluded, so a is 1 to 4, one value per stat; a roll that
            // lands on a capped stat places nothing and the loop rolls again.
            int a = Random.Range(1, 5);
            
            if (a == 1 && strength <= (lvl + 2))
            {
                strength++;
                stat--;
            }
            else if (a == 2 && dexterity <= (lvl + 2))
            {
                dexterity++;
                stat--;
            }
            else if (a == 3 && constitution <= (lvl + 2))
            {
                constitution++;
                stat--;
            }
            else if (a == 4 && accuracy <= (lvl + 2))
            {
                accuracy++;
                stat--;
            }
        }
    }

    private void ZonesDisabled()
    {
        foreach (GameObject zone in zones)
        {
            zone.SetActive(false);
        }
    }

    /// <summary>
    /// Disables every zone first so exactly one, picked at random, is left active.
    /// </summary>
    private void RandomSelectedZone()
    {
        ZonesDisabled();
        int rnd = Random.Range(0, zones.Length);
        zones[rnd].SetActive(true);
    }

    private void ReloadBars()
    {
        // Sliders take fractions: 30 of 75 health shows as 0.4.
        playerHealthBar.value = manager.health / manager.maxHealth;
        kickValueBar.value = currentPunchValue / maxPunchValue;
        enemyHealthBar.value = health / maxHealth;
    }

    public void StartBattle()
    {
        currentCoroutine = StartCoroutine(StartBattleRoutine());
    }

    private IEnumerator StartBattleRoutine()
    {
        yield return null;
        // The very first battle shows an intro menu and waits for a click before the countdown;
        // clearing the flag means it appears once.
        if (manager.firstBattle)
        {
            firstBattleMenu.SetActive(true);
            yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
            yield return new WaitForSeconds(1f);
            manager.firstBattle = false;
            firstBattleMenu.SetActive(false);
        }

        startBattleMenu.SetActive(true);
        startSound.Play();
        startBattleText.text = "3";
        yield return new WaitForSeconds(1f);
        startBattleText.text = "2";
        yield return new WaitForSeconds(1f);
        startBattleText.text = "1";
        yield return new WaitForSeconds(1f);
        startBattleText.text = "Бой!";
        // The start menu stays up half a second longer, showing the fight text, while the battle
        // is already live.
        Invoke("CloseStartBattleMenu", 0.5f);

        isBattle = true;
        Debug.Log("Start Battle");

        while (isBattle)
        {
            // With dexterity 0 the enemy waits 2.5 to 4 s between attacks; dexterity 10 shifts
            // that to 1 to 2.5 s.
            yield return new WaitForSeconds(Random.Range(2.5f - waitingAttack, 4f - waitingAttack));

            manager.PlaySound(manager.swingAudio);

            // attackNum is 1 to 3, since the int upper bound is excluded.
            anim.SetInteger("attackNum", Random.Range(1, 4));
            anim.SetTrigger("attack");
        }
    }

    //Дать удар
    private void ClickAttack()
    {
        // Each click adds penetration; at 20 the meter empties and the hit is rolled now but
        // applied later by TakeDamage.
        currentPunchValue += manager.penetration;

        if (currentPunchValue >= maxPunchValue)
        {
            currentPunchValue = 0;
            currentTakeDamage = manager.GetDamage(ref takeCrit);
            manager.PlaySound(manager.swingAudio);

            // Crits use their own animation trigger and skip the normal choice of attack 1 or 2.
            if (takeCrit)
            {
                playerAnim.SetTrigger("critAttack");
                return;
            }

            playerAnim.SetInteger("attackNum", Random.Range(1, 3));
            playerAnim.SetTrigger("attack");
        }
    }

    //Игрок получил урон
    public void PlayerTakeDamage()
    {
        // Random.Range with int bounds excludes the upper one, hence the + 1 so maxDamage can be
        // rolled.
        int damage = Random.Range((int)minDamage, (int)maxDamage + 1);
        // Roll 1 to 100 against critRate: with critRate 20, rolls 1 to 20 crit and the damage
        // triples, so 6 becomes 18.
        int crit = Random.Range(1, 101);
        // This local shadows the field, so an enemy crit leaves the player's pending hit flag
        // unchanged.
        bool takeCrit = false;      

        if (crit <= critRate)
        {
            takeCrit = true;
            damage *= 3;
        }
        
        manager.health -= damage;
        // Clamped at 0 so the health bar never goes negative.
        manager.health = Mathf.Max(manager.health, 0);

        if(takeCrit) manager.PlaySound(manager.hit2Audio);
        else manager.PlaySound(manager.hit1Audio);

        // Spawns a floating damage number at the player's position.
        GameObject textDamageObj = Instantiate(damageText, playerTransform.position, Quaternion.identity);
        textDamageObj.GetComponent<DamageText>().SetTextDamage(damage, takeCrit);

        // At zero health the player's death animation plays, the takeDamage trigger is skipped and
        // the battle ends as a loss.
        if (manager.health <= 0)
        {
            playerAnim.SetBool("die", true);
            isBattle = false;

            EndBattle(false);
            return;
        }

        playerAnim.SetTrigger("takeDamage");
    }

    public void TakeDamage()
    {
        // Applies the damage and crit flag stored by the last full meter; a crit plays a different
        // sound.
        health -= currentTakeDamage;
        health = Mathf.Max(health, 0);

        if (takeCrit) manager.PlaySound(manager.fartAudio);
        else manager.PlaySound(manager.hit1Audio);

        GameObject textDamageObj = Instantiate(damageText, transform.position, Quaternion.identity);
        textDamageObj.GetComponent<DamageText>().SetTextDamage((int)currentTakeDamage, takeCrit);

        // Enemy at zero health: death animation, battle flagged over, and the win sequence starts.
        if (health <= 0)
        {
            anim.SetBool("die", true);
            isBattle = false;

            EndBattle(true);
        }
        else anim.SetTrigger("takeDamage");        
    }

    private void CloseStartBattleMenu()
    {
        startBattleMenu.SetActive(false);
    }
}
