/*
 * Holds the player's lasting state as a single instance kept across scene loads: stats,
 * experience, level, story flags and the saved training requirements. Stats turns the four stat
 * counters into derived values such as maximum health, damage range, crit chance and punch gain.
 * Each Add method raises one counter, rederives these values and recomputes the level. It also
 * owns the shared sound source used by battle and training code, and toggles the quick menu on
 * Escape.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;



public class Manager : MonoBehaviour

{



	/// <summary>
	/// Shared by PlaySound and PlayStatUpSound, so starting one clip cuts off whatever was playing
	/// on it.
	/// </summary>
	private AudioSource audioSource;

	public AudioClip hit1Audio;

	public AudioClip hit2Audio;

	public AudioClip fartAudio;

	public AudioClip swingAudio;

	public AudioClip statUpSound;

	[SerializeField] private AudioSource clickAudio;

	[SerializeField] private AudioSource farmAudio;

	[SerializeField] private AudioSource musicGame;

	[SerializeField] private GameObject quickMenu;



	public static Manager instance { get; private set; }

	public float maxHealth { get; private set; } = 15f;

	public float health;



	/// <summary>
	/// Amount one click adds to the battle punch meter.
	/// </summary>
	public float penetration { get; private set; } = 1.3f;



	public float minDamage { get; private set; } = 1f;

	public float maxDamage { get; private set; } = 2f;

	/// <summary>
	/// Percent chance of a crit; stays 0 until accuracy is raised.
	/// </summary>
	public float critRate { get; private set; }



	//Character stats

	public int lvl = 1;

	public float exp = 100f;

	public int typeEnemy;

	public bool firstBattle = true;

	public bool theEndGame;

	public bool firstEnterInGame = true;

	public bool firstLose;



	public int strength;

	public int dexterity;

	public int accuracy;

	public int constitution;



	[Header("TraningStats info")]

	public int needExp_str = 100;

	public int numbersOfClick_str;

	public int necessaryIteracion_str;

	public int needExp_dex = 100;

	public int necessaryIteracion_dex;

	public int needExp_con = 100;

	public int necessaryIteracion_con;

	public int needExp_acc = 100;

	public int necessaryIteracion_acc;







	private void Awake()

	{

		// The first instance becomes the one reached through Manager.instance; later copies are
		// destroyed.
		if (instance == null)

		{ 

			instance = this;

		}
		else
		{
			Destroy(gameObject);
		}



		DontDestroyOnLoad(gameObject);

		audioSource = GetComponent<AudioSource>();

		// Derives values from the starting stats, which also fills health, before lvl is computed
		// from them.
		Stats();

		lvl = ReturnLevel();

	}



    void Start()

    {

		quickMenu.SetActive(false);

	}



    void Update()

    {

		if (Input.GetMouseButtonDown(0))

		{

			clickAudio.pitch = Random.Range(0.8f, 1.2f);
			clickAudio.Play();

		}



		if (Input.GetKeyDown(KeyCode.Escape))
		{
			clickAudio.pitch = Random.Range(0.8f, 1.2f);
			clickAudio.Play();
			OpenCloseMenu(quickMenu);
			
		}

	}



	//Переход по локациям
    public void GoToZone(string newZone) 

	{

		// Toggles the quick menu before loading, which closes it when travel was chosen from that
		// menu.
		OpenCloseMenu(quickMenu);
		SceneManager.LoadScene(newZone);

	}



	public void OpenCloseMenu(GameObject newMenu) 

	{

		if (newMenu.activeSelf)

		{

			newMenu.SetActive(false);

		}

		else

		{

			newMenu.SetActive(true);

		}

	}



	public void PlaySound(AudioClip clip) 

	{

		audioSource.clip = clip;

		audioSource.pitch = Random.Range(0.8f, 1.2f);

		audioSource.Play();

	}



	//Воспроизводит звуки фермы

	public void PlayFarmAudio(bool enabled) 

	{

		if (enabled)

		{

			farmAudio.Play();

			musicGame.Play();

		}

		else

		{

			farmAudio.Stop();

			musicGame.Stop();

		}

		

	}

	



	//Вернет уровень игрока от характеристик

	public int ReturnLevel() 

	{

		// Integer division: stats of 2, 1, 1 and 1 sum to 5, and 5 / 4 = 1, giving level 2.
		return ((strength + dexterity + constitution + accuracy) / 4) + 1;

	}



	private void Stats() 

	{

		//Точность

		if (accuracy > 0)

		{ 

			// Accuracy 2 gives critRate 9.
			critRate = 4.5f * accuracy;

		}

		//Живучесть

		if (constitution > 0)

		{

			// Constitution 2 gives 50 maximum health.
			maxHealth = 25 * constitution;

		}

		//Сила

		if (strength > 0) 

		{

			minDamage = 1 + strength;

			maxDamage = 2 + (strength * 2);

		}

		//Ловкость

		if (dexterity > 0) 

		{

			// Penetration restarts at 1.3 and gains 0.2 per dexterity point: dexterity 5 gives
			// 2.3, so about 9 clicks fill the 20-point battle meter.
			penetration = 1.3f;

			for (int i = 0; i < dexterity; i++)

			{

				penetration += 0.2f;

			}

		}



		// Every call refills health, so raising any stat also heals the player fully.
		health = maxHealth;



	}
	



	//Возвращает урон
	public float GetDamage(ref bool isCrit) 

	{

		// The int upper bound is excluded, hence the + 1: strength 2 gives 3 to 6.
		int damage = Random.Range((int)minDamage, (int)maxDamage + 1);

		isCrit = false;

		

		if (critRate > 0)

		{

			int crit = Random.Range(1, 101);

			// Strict comparison: critRate 9 crits on rolls 1 to 8, and a crit triples the damage.
			if (crit < critRate)

			{

				damage *= 3;

				isCrit = true;

				return damage;

			}

		}



		return damage;

	}



	public void PlayStatUpSound() 

	{

		// Plays at whatever pitch PlaySound last set.
		audioSource.clip = statUpSound;

		audioSource.Play();

	}

	

	public void AddStrength()

	{

		strength += 1;

		// Each Add method keeps this order: raise the counter, rederive with Stats, then recompute
		// lvl from the new totals.
		Stats();

		lvl = ReturnLevel();

		Debug.Log("str = " + strength.ToString());

	}



	public void AddDexterity()

	{

		dexterity += 1;

		Stats();

		lvl = ReturnLevel();

		Debug.Log("dex = " + dexterity.ToString());

	}



	public void AddAccuracy()

	{

		accuracy += 1;

		Stats();

		lvl = ReturnLevel();

		Debug.Log("accuracy = " + accuracy.ToString());

	}



	public void AddConstitution()

	{

		constitution += 1;

		Stats();

		lvl = ReturnLevel();

		Debug.Log("con = " + constitution.ToString());

	}

}
