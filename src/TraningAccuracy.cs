/*
 * Runs the accuracy training minigame. Entering costs experience; then projectiles spawn from
 * random spawners, and the player scores by clicking while one is inside this object's trigger.
 * Hits fill a progress bar and crashes take progress away. Reaching the target raises Manager's
 * accuracy and raises the next session's target and price, saving both to Manager, before
 * returning to TraningZone.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.SceneManagement;

using UnityEngine.UI;

using Random = UnityEngine.Random;





public class TraningAccuracy : MonoBehaviour

{

	[SerializeField] private GameObject pongPrefab;

	[SerializeField] private Transform[] spawners;



	private bool isPlaying;

	private bool isDone;



	private Manager manager;



	/// <summary>
	/// Kept as float so SliderUpdate divides without truncating: 3 of 10 gives 0.3.
	/// </summary>
	private float currentIteracion;

	private int necessaryIteracion = 10;

	private int needExp = 100;



	/// <summary>
	/// Set and cleared by the trigger callbacks as a tagged projectile enters and leaves.
	/// </summary>
	public bool inZone;

	private PongAcc pong;



	[SerializeField] private Transform player;
	[SerializeField] private Animator playerAnim;

	[SerializeField] private Vector2 toEgg;



	[SerializeField] private GameObject winMenu;

	[SerializeField] private Slider sliderExp;



	private Coroutine currentCoroutine;



	void Start()

    {

		isDone = false;

		isPlaying = false;

		winMenu.SetActive(false);



		manager = Manager.instance;



		needExp = 100;



		// Saved requirements apply once a completed session has raised needExp_acc above 100;
		// before that the defaults of 10 hits and 100 exp are used.
		if (manager.needExp_acc > 100)

		{

			LoadRequement();

		}



		if (manager.exp < needExp)

		{

			Debug.LogWarning("Не хватает опыта");

			SceneManager.LoadScene("TraningZone");

		}

		else

		{

			manager.exp -= needExp;



			isPlaying = true;

		}

		StartTraning();

		SliderUpdate();

	}

    void Update()

    {

        if (Input.GetMouseButtonDown(0))

		{

			if (isPlaying && inZone)

			{

				manager.PlaySound(manager.swingAudio);

				int rnd = Random.Range(1, 3);

				playerAnim.SetTrigger(rnd == 1 ? "attack_1" : "attack_2");

				MakeTraning();



				if(pong != null) pong.isCrash = true;

			}

		}

    }



	public void StartTraning()

	{

		currentCoroutine = StartCoroutine(TraningRoutine());

	}



	private IEnumerator TraningRoutine()

	{

		yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));



		while (isPlaying)

		{

			int rnd = Random.Range(0, spawners.Length);

			GameObject newPong = Instantiate(pongPrefab, spawners[rnd].position, Quaternion.identity);
			newPong.GetComponent<PongAcc>().acc = this;

			// Direction to the new projectile decides which way Flip turns the player.
			toEgg = newPong.transform.position - player.position;

			toEgg.Normalize();

			Flip();

			// Each projectile is destroyed after 4 s if nothing removes it first.
			Destroy(newPong, 4);

			yield return new WaitForSeconds(Random.Range(1.5f, 2f));

		}



		// A hit or crash clears isPlaying, so the loop exits when its current wait ends. Unless
		// training is done, the routine waits one frame, sets isPlaying again and restarts with a
		// fresh 0.5 to 1.5 s delay.
		yield return null;

		if(!isDone) 
		{ 
			isPlaying = true;
			StartTraning();
		}



	}





	private void Flip()

	{

		// A toEgg.x of exactly 0 keeps the current facing.
		if (toEgg.x < 0)

		{

			player.rotation = Quaternion.Euler(0f, 180f, 0f);

		}

		else if (toEgg.x > 0)

		{

			player.rotation = Quaternion.Euler(Vector3.zero);



		}

	}



	public void MakeTraning() 

	{

		// Only one hit counts per spawn cycle, because isPlaying stays false until the routine
		// restarts.
		if (!isPlaying) return;

        if (pong)
        {
			pong.AnimCrash();
		}

		isPlaying = false;

		currentIteracion += 1;

		if (currentIteracion >= necessaryIteracion)

		{

			manager.AddAccuracy();



			// Completion raises the next target by one hit and raises the price: doubling while
			// accuracy is below 4 (100, 200, 400), then adding 300.
			necessaryIteracion += 1;

			currentIteracion = 0;



			//Сохранить потребности от требования в опыте



			if (manager.accuracy < 4)

			{

				needExp *= 2;

			}

			else 

			{

				needExp += 300;

			}



			// Saved before leaving, so the next session loads the raised target and price.
			SaveRequement();



			DoneTraning();

		}



		SliderUpdate();

	}



	private void DoneTraning()

	{

		StartCoroutine(DoneTraningRoutine());

	}



	private IEnumerator DoneTraningRoutine()

	{

		isDone = true;
		isPlaying = false;
		yield return new WaitForSeconds(1f);
		manager.PlayStatUpSound();
		winMenu.SetActive(true);



		yield return new WaitForSeconds(2f);



		SceneManager.LoadScene("TraningZone");

	}



	public void Crash()

	{

		if (!isPlaying) return;



		isPlaying = false;



		// A crash costs two hits of progress, never dropping below zero.
		currentIteracion -= 2;

		currentIteracion = Mathf.Max(currentIteracion, 0);

		SliderUpdate();

	}



	private void OnTriggerEnter2D(Collider2D collision)

	{

		if (collision.CompareTag("Pong")) 

		{

			inZone = true;

			// Remembers the projectile in range so a click can crash it.
			pong = collision.GetComponent<PongAcc>();

		}

	}



	private void OnTriggerExit2D(Collider2D collision)

	{

		if (collision.CompareTag("Pong")) 

		{ 

			inZone = false; 

			pong = null;

		}

	}



	private void SliderUpdate()

	{

		sliderExp.value = currentIteracion / necessaryIteracion;

	}



	private void SaveRequement() 

	{

		manager.necessaryIteracion_acc = this.necessaryIteracion;

		manager.needExp_acc = this.needExp;

	}

	private void LoadRequement() 

	{

		necessaryIteracion = manager.necessaryIteracion_acc;

		needExp = manager.needExp_acc;



	}

}
