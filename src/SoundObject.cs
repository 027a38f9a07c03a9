/*
 * Drives an FMOD Studio event instance attached to this GameObject and turns player interactions
 * into event parameter changes mirrored to the PlayerController's narrative parameters. Awake
 * finds the player and sizes a buffer from the event's parameter count. OnEnable creates a fresh
 * instance, restores the buffered values and starts it, and OnDisable saves them back before
 * releasing it. Interaction only sets a flag, and the next FixedUpdate consumes it: it raises the
 * interaction parameter, pushes the recalculated EventParameters, applies effects when
 * meetsRequirements passes, starts narration and schedules ResetInteraction. Coroutines move the
 * object or change a parameter after a real-time wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundObject : Event
{
    public List<EventParameter> _params = new List<EventParameter>();
    public List<EventEffect> _effects = new List<EventEffect>();
    [EventRef] public string _narrativeEvent;
    [EventRef] public string _bumpEvent;
    public string _interactionParam;
    public float _repetitionTimer;
    public float _startTimer;
    public float _interactionTime;
    public bool _needInteraction = true;
    public bool _interactedAgain;
    public bool _hasParams;
    public bool _hasEffects;
    public bool _hasPrerequisites;

    private EventDescription _eventDescription;
    private EventInstance _sound;
    private EventInstance _externalSound;
    private PLAYBACK_STATE _soundState;

    private GameObject _player;
    private PlayerController _playerController;

    private int _temp;
    private float _lastPlayed;

    private float _value;
    private float _finalValue;
    private bool _started;

    private float[] _paramsValue;

    private void Awake()
    {
        _player = GameObject.FindWithTag("Player");
        _playerController = _player.GetComponent<PlayerController>();

        // With no event path no instance is made and _paramsValue stays null, so OnEnable returns
        // early too.
        if (String.IsNullOrEmpty(_event)) return;
        _eventDescription = RuntimeManager.GetEventDescription(_event);
        // This instance exists only to count the event's parameters and is released below;
        // OnEnable, which Unity runs after Awake, creates the one that plays.
        _eventDescription.createInstance(out _sound);
        RuntimeManager.AttachInstanceToGameObject(_sound, transform);
        _sound.getParameterCount(out int arrayLength);
        _paramsValue = new float[arrayLength];
        _sound.release();
        _lastPlayed = -1;
    }

    private void OnEnable()
    {
        if (String.IsNullOrEmpty(_event)) return;
        // createInstance runs inside the print call, so its result code is logged while the
        // instance is still created.
        print(name + " creating instance: " + _eventDescription.createInstance(out _sound));
        RuntimeManager.AttachInstanceToGameObject(_sound, transform);
        // On the first enable the buffer is still all zeros from new float[], so every parameter
        // starts at 0, not at the event's own default.
        var arrayLength = _paramsValue.GetLength(0);
        for (var i = 0; i < arrayLength; i++)
        {
            _sound.setParameterValueByIndex(i, _paramsValue[i]);
        }

        _sound.start();
    }

    private void OnDisable()
    {
        _started = false;
        if (_sound == null) return;
        // Saves the current parameter values before stopping, because release discards the
        // instance and OnEnable creates a new one.
        var arrayLength = _paramsValue.GetLength(0);
        float finalValue;
        for (var i = 0; i < arrayLength; i++)
        {
            _sound.getParameterValueByIndex(i, out _paramsValue[i], out finalValue);
        }

        _sound.stop(STOP_MODE.IMMEDIATE);
        _sound.release();
    }

    private void OnDestroy()
    {
        _started = false;
        if (_sound == null) return;
        _sound.stop(STOP_MODE.IMMEDIATE);
        _sound.release();
    }

    private void FixedUpdate()
    {
        if (_sound == null) return;

        // The flag is cleared further down, so each accepted Interaction is handled in exactly one
        // FixedUpdate.
        if (_interactedAgain)
        {
            _interactedQnt++;
            // Any other non-empty hint is replaced with the generic hint path, while an empty hint
            // stays empty, so NoHint keeps returning true for objects that never had one.
            if (!_hint.Equals("event:/sfx/hint") && !string.IsNullOrEmpty(_hint))
            {
                _hint = "event:/sfx/hint";
            }

            _sound.setParameterValue(_interactionParam, 1);
            print(name + " setting " + _interactionParam + " to 1");
            _playerController.SetNarrativeParam(_interactionParam, 1);
            // "visited" is read before it may be set to 1 below, so the narrative parameter
            // receives the value from before this interaction.
            _sound.getParameterValue("visited", out float value, out float finalValue);

            _playerController.SetNarrativeParam("visited", value);
            foreach (var param in _params)
            {
                // A parameter with no target object is measured against the player.
                if (param._object == null)
                {
                    param._object = _player;
                }

                param.Calculate(gameObject);
                _sound.setParameterValue(param._name, param._value);
                _playerController.SetNarrativeParam(param._name, param._value);
                print(name + " setting " + param._name + " to " + param._value);
            }

            if (meetsRequirements())
            {
                _interacted = true;
                _interactedTime = Time.fixedTime;
                // The conditional parameter is 1 only when every prerequisite is counted, e.g.
                // _state 2 with 2 prerequisites gives 1, while _state 1 gives 0.
                _sound.setParameterValue(_conditionalParameter, _state == _prerequisites.Count ? 1 : 0);
                _playerController.SetNarrativeParam(_conditionalParameter, _state == _prerequisites.Count ? 1 : 0);
                print("Conditional " + _conditionalParameter + " is true");
                _sound.setParameterValue("visited", 1);
                foreach (var effect in _effects)
                {
                    effect.Process();
                    print("Processou efeito em " + effect._object.name);
                }
            }

            _interactedAgain = false;

            PlayNarrative();
            _sound.getParameterValue("visited", out value, out finalValue);
            print("Visited: " + value + " " + finalValue);
            // Each accepted interaction queues its own reset, so two interactions within
            // _interactionTime cause two resets.
            Invoke("ResetInteraction", _interactionTime);
        }
        else
        {
            _sound.getPlaybackState(out _soundState);
            // _started makes this extra start happen once per enable; OnDisable and OnDestroy
            // clear it.
            if (!_started && _soundState == PLAYBACK_STATE.PLAYING)
            {
                PlaySound();
                _started = true;
            }
        }
    }

    public void ChangePositionDelayed(Vector3 position, float time)
    {
        StartCoroutine(SetPositionDelayed(position, time));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale; a time of zero or less moves the object
    /// during the StartCoroutine call itself.
    /// </summary>
    IEnumerator SetPositionDelayed(Vector3 position, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSecondsRealtime(time);
        }

        print(name + " vai mudar de posição para " + position);
        transform.position = position;
    }

    IEnumerator setParameterDelayed(string name, float value, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSecondsRealtime(time);
        }

        print("Vai mudar " + name + " para " + value);
        setParameter(name, value);
    }

    public void changeParameterDelayed(string name, float value, float time)
    {
        StartCoroutine(setParameterDelayed(name, value, time));
    }

    public void ResetInteraction()
    {
        _playerController.SetNarrativeParam(_interactionParam, 0);
        _sound.setParameterValue(_interactionParam, 0);
        print(name + " setting " + _interactionParam + " to 0");
    }

    public void setParameter(string name, float value)
    {
        // Calls made while no instance exists are silently ignored.
        if (_sound != null)
            _sound.setParameterValue(name, value);
    }

    public void NeedInteraction(bool need)
    {
        _needInteraction = need;
    }

    public bool Interaction(string type)
    {
        // "interaction" counts only when _needInteraction is true and "collision" only when it is
        // false; any other type sets false. The assignment overwrites the flag, so a non-matching
        // call can cancel a pending one before FixedUpdate consumes it.
        _interactedAgain = (type.Equals("interaction") && _needInteraction) ||
                           (type.Equals("collision") && !_needInteraction);
        print(name + " has been interacted? " + _interacted);
        return _interactedAgain;
    }

    public void PlayNarrative()
    {
        _playerController.StartSound();
    }

    public void PlaySound()
    {
        _sound.start();
    }

    public float getParameter(string name)
    {
        // Returns 0 when there is no instance.
        var returnValue = 0f;
        if (_sound != null)
        {
            _sound.getParameterValue(name, out returnValue, out var finalValue);
        }

        return returnValue;
    }

    public bool NoHint()
    {
        return string.IsNullOrEmpty(_hint);
    }

    public void MuteBG()
    {
        _playerController.StopBG();
    }
}
