/*
 * Title screen: every left click plays a click sound at a random pitch from 0.8 to 1.2, and the
 * two buttons either load TraningZone or quit the application.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private AudioSource clickAudio;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            clickAudio.pitch = Random.Range(0.8f, 1.2f);
            clickAudio.Play();
        }
    }

    public void StartGame() 
    {
        SceneManager.LoadScene("TraningZone");
    }

    public void ExitGame() 
    {
        Application.Quit();
    }
}
