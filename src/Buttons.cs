/*
 * Drives a training-offer menu. After a 1.5 s delay it shows the cost set through ReloadNeedExp
 * and enables the start button only if Manager holds enough experience. StartTraning pays that
 * cost and sets isPlaying, and ExitThisTraning returns to the TraningZone scene. needExp stays 0,
 * making the offer free, unless ReloadNeedExp is called before the menu opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class Buttons : MonoBehaviour
{
    [SerializeField] private string paramName;
    [SerializeField] private GameObject traningMenu;
    [SerializeField] private Button startTraningButton;
    [SerializeField] private TMP_Text traningButtonText;

    public bool isPlaying { get; private set; }
    private int needExp;

    private Coroutine currentCoroutine;

    void Start()
    {
        traningMenu.SetActive(false);
        Menu();
    }

    public void Menu()
    {
        isPlaying = false;
        currentCoroutine = StartCoroutine(OpenMenuRoutine());
    }

    private IEnumerator OpenMenuRoutine()
    {
        yield return new WaitForSeconds(1.5f);
        traningMenu.SetActive(true);
        traningButtonText.text = "Тренировать " + paramName + "\nза " + needExp.ToString() + " опыта";

        startTraningButton.interactable = true;
        // With 150 exp and a cost of 200 the button is shown but cannot be pressed.
        if (Manager.instance.exp < needExp)
        {
            startTraningButton.interactable = false;
        }
    }
    public void StartTraning()
    {
        // Rechecked at click time: with 150 exp and a cost of 200 it returns without charging or
        // starting.
        if (Manager.instance.exp < needExp) return;

        Manager.instance.exp -= needExp;
        isPlaying = true;
        traningMenu.SetActive(false);
        // Stops the delayed menu routine so it cannot reopen the menu once training has begun.
        StopCoroutine(currentCoroutine);
    }

    public void ExitThisTraning()
    {
        isPlaying = false;
        StopCoroutine(currentCoroutine);
        SceneManager.LoadScene("TraningZone");
    }

    public void ReloadNeedExp(int exp)
    {
        needExp = exp;
    }
}
