/*
 * Scene-level control. It keeps the main camera above the player, pauses or stops FMOD audio
 * through one bus, plays a closing event before quitting, and loads scenes after a delay. Start
 * must run before the other methods, because it finds the player, gets the bus and creates the
 * closing event instance. EventEffect calls KillOrder and InvokeLoadLevel to quit or change level
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour 
{
    GameObject _player; 

    FMOD.Studio.Bus _ambience;
    FMOD.Studio.Bus _events;
    FMOD.Studio.EventInstance _thanks; 

    void Start()
    {
        Screen.fullScreen = true;

        _player = GameObject.FindGameObjectWithTag("Player");
        _events = FMODUnity.RuntimeManager.GetBus("bus:/All");
        _thanks = FMODUnity.RuntimeManager.CreateInstance("event:/sfx/interface/thanks");

        // When a save is active, its stage is set to "1" and written to disk.
        if (Game.current != null)
        {
            Game.current.stage = "1"; 
            SaveLoad.Save();
        }
    }

    void LateUpdate() {
        // Center camera on Player
		if(_player!= null) {
			// Only x and z follow the player; the camera height stays at 10.
			Camera.main.transform.position = new Vector3(_player.transform.position.x, 10, _player.transform.position.z);
		}
    }

    public void Restart()
    {
        StartCoroutine(LoadLevel("Intro", 0));
    }

    public IEnumerator Quit(float time)
    {
        _events.stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        _thanks.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(_player.transform));
        _thanks.start();
        yield return new WaitForSeconds(time);
        Application.Quit();
    }

    public void ToggleVisual()
    { 
        // A mask of 32 becomes 1793, and any other mask becomes 32.
        Camera.main.cullingMask =  (Camera.main.cullingMask == 32) ? 1793 : 32; 
    }

    public void PauseEvents(bool pause)
    {
        _events.setPaused(pause);
    }

    public void PauseGame()
    { 
        bool __pulse = _player.GetComponent<PlayerController>().PausePulse();
        // Any time scale other than 1 becomes 1.
        Time.timeScale = (Time.timeScale == 1) ? 0 : 1; 
        print ("Mudei Timescale para " + Time.timeScale);

        bool __current;
        _events.getPaused(out __current);
        // If PausePulse returned true the bus is paused; otherwise its paused state flips.
        _events.setPaused ( (__pulse) ? true : !__current); 
    }
    
    public void KillOrder(float seconds)
    { 
        // Invoke looks KillGame up by name, so the method must keep that exact name.
        Invoke("KillGame", seconds);
    }

    void KillGame()
    { 
        print ("Killed the game");
        // Quit stops all bus events, plays the closing event at the player, and quits after 5
        // seconds.
        StartCoroutine(Quit(5));
    }

    public void InvokeLoadLevel(string name, float time)
    { 
        StartCoroutine(LoadLevel(name, time));
    }

    IEnumerator LoadLevel(string name, float time)
    { 
         // WaitForSeconds counts scaled time, so while PauseGame has time stopped the wait does
         // not end.
         yield return new WaitForSeconds(time); 
         SceneManager.LoadScene (name, LoadSceneMode.Single);
    }

    /// <summary>
    /// Runs the same release steps as OnDestroy when the component is disabled.
    /// </summary>
    void OnDisable()
    { 
        // release any resources created
        OnDestroy();
    }

    void OnDestroy() 
    {
        _events.stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE);
        _thanks.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        _thanks.release(); 
    }

    void Update()
    {
        if(_events != null) {
            float p = 0 , v = 0 ;
            _events.getVolume(out p, out v); 
        }
    }
}
