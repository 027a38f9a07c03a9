using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using FMOD.Studio;

public class StartMenu : MonoBehaviour
{
    float _initTimer;
    int _keyPressed; //0 is before start or after restart, 1 is for restart/exit, 2 is for corfirming restart/exit, 3 is to start, 4 to restart, 5 to exit
    bool _started;
    FMOD.Studio.EventInstance _sound,_thanks;
    FMOD.Studio.PLAYBACK_STATE _soundstate;

    void Start()
    {
        _keyPressed = 0; _started = false;
        _thanks = RuntimeManager.CreateInstance("event:/sfx/interface/thanks");
        _sound = RuntimeManager.CreateInstance("event:/sfx/interface/interface");
        // The 3D position comes from this object at start only and is not updated later.
        _sound.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        _sound.start();   
        _initTimer = Time.fixedTime;

        SaveLoad.Load();
        // With no saved game, a new one is created so that Game.current is never null afterwards.
        if(Game.current != null) print(Game.current.stage);
        else
        {
            Game.current = new Game();
        }
    }

    void Update()
    {
        if(Input.GetButtonDown("Cancel")) //Botão para sair/esc
        {
            // The 5 second wait lets the thank-you cue play before the application closes.
            StartCoroutine(Quit(5f));
        }

        if(Input.GetButtonDown("Pulse")) //Botão para começar
        {
            _keyPressed = 3;
            // This skips the intro delay and the audio confirmation entirely.
            SceneManager.LoadScene("Casa");                
        }  

        if(Input.GetKeyDown(KeyCode.E))
        {
            _keyPressed = 3;
            SceneManager.LoadScene("Tutorial");
        }

        if (_sound == null) return;   //Espera carregamento para tirar efeitos de confirmação
        
        TempInterface(); //para caso dê mal na versão final
    }

    void Interface()
    {
        if(Input.GetKeyDown(KeyCode.W)) //Botão de começo
        {
            if(_keyPressed == 0)
            {
                //Começou o jogo
                print("Comecarei o jogo");
                _keyPressed+=3;
            }
            else if(_keyPressed == 1)
            {
                _keyPressed+=3;
                print("Reinicio realizado");
            }
            else if(_keyPressed == 2)
            {
                _keyPressed+=3;
                print("Saida Realizada");
            }
        }

        if(Input.GetKeyDown(KeyCode.Backspace)) //Botão para resetar
        {
            if(_keyPressed == 0)
            {
                print("Confirma o reinicio?");
            }    
            _keyPressed++;       
        }

        if(Input.GetKeyDown(KeyCode.Escape)) //Botão de saída
        {
            if(_keyPressed == 0)
            {
                print("Confirma a saida?");
            }
            else if(_keyPressed == 1)
            {
                _keyPressed= -2;
                print("Cancelado o reinicio");
            }
            else if(_keyPressed == 2)
            {
                _keyPressed= -2;
                print("Cancelada a saida");
            }

            _keyPressed+=2;                             //Vai para seleção/confirmação   
        }
    }

    void TempInterface()
    {
        // No menu key counts for the first 18 seconds after Start, measured in fixed time, which
        // leaves room for the intro audio.
        if(Time.fixedTime - _initTimer < 18f) return; //Comentar essa verificação para retirar fooding do teclado
                                                    //Devido ao Fmod ser background, melhor desativar essa opção, 
                                                    //mas caso for deixar, verificar se tem um forma de deixar um tempo de engajamento ou não
                                                    //para caso haja, é necessário tirar este if, visto esta sendo usado no lugar de um "press to start" ou volta 
                                                    //a intro do jogo
        //_keyPressed == 0,3 -> Começar, 1, 4 -> Reiniciar, 2, 5 -> Sair 
        if(Input.GetKeyUp(KeyCode.W) && _keyPressed < 2)
        {
            _keyPressed++;
            print("W Key Pressed");
            _sound.setParameterValue("interface", _keyPressed);
            // After 18 seconds the choice falls back to 0 unless a scene has already loaded. Each
            // W press queues another reset.
            Invoke("ResetKeyPressed", 18f);
        }
        else if(Input.GetKeyUp(KeyCode.O) && _keyPressed == 1)
        {
            _keyPressed+=2;
            _sound.setParameterValue("interface", _keyPressed);
        }
        else if(Input.GetKeyUp(KeyCode.P) && _keyPressed == 1)
        {
            _keyPressed+=3;
            // State 4 sends cue value 3, one below the state, while O at state 3 sends 3 as well.
            _sound.setParameterValue("interface", _keyPressed-1);
        }

         _sound.getPlaybackState(out _soundstate); 
        // Needs at least 2, so a single W press only arms the choice and loads nothing.
        if((_soundstate == PLAYBACK_STATE.STOPPED) && !_started && _keyPressed >= 2)
        {
            print("Chego");
            // Set before loading so the stopped state, which holds every frame, triggers only one
            // load.
            _started = true;
            // The state doubles as a build index: 2, 3 and 4 load scenes 1, 2 and 3. This waits
            // until the confirmation cue has stopped, so its sound finishes before the scene
            // changes.
            SceneManager.LoadScene(_keyPressed-1);
        }
    }

    public IEnumerator Quit(float time)
    {        
        _sound.stop(STOP_MODE.ALLOWFADEOUT);
        _thanks.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        _thanks.start();
        yield return new WaitForSeconds(time);               
        Application.Quit();        
    }

    void ResetKeyPressed()
    {
        _keyPressed = 0;
        _sound.setParameterValue("interface", _keyPressed);
        print("Resetou o keyPressed");
    }

    void OnDisable()
    {
        if (_sound == null) return;
        // The sound is stopped immediately, without a fade, before release, because the object is
        // going away.
        _sound.stop(STOP_MODE.IMMEDIATE);
        _sound.release();
    }

    void OnDestroy()
    {
        _thanks.release();
    }
}
