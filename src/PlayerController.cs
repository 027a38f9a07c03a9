/*
 * Moves a physics-driven player from keyboard axes and routes all its audio through FMOD event
 * instances attached to the player's body. One shared instance, _sound, carries the intro,
 * narration, pulse cues, hints and bump sounds, and most input is ignored while it plays, so each
 * narration waits for the one before it. Collisions choose the current room and floor terrain.
 * FixedUpdate uses the room to create the background music and steer it by the goal's bearing and
 * distance. A pulse gathers the room's scannable children, orders them by bearing and narrates
 * each in turn between enter and leave cues, with the manager's events paused.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using System.Collections.Generic;
using System.Collections;

public class PlayerController : MonoBehaviour
{
  /// <summary>
  /// Horizontal-plane scratch vectors filled by AngleToGoal; _pos and _targetPos are read again by
  /// DirectiveMusicHelper for the distance.
  /// </summary>
  private Vector3 _currentDir;
  private Vector3 _targetPos;
  private Vector3 _pos;

  private Rigidbody _body;
  private float _speed;
  /// <summary>
  /// Seconds between replays of the room's narrative loop; -1 disables it. It is refreshed from the
  /// room on each physics tick.
  /// </summary>
  private float _narrativeLoopTime;
  /// <summary>
  /// Idle timer: reset by movement, pulses and room changes, so the loop replays only after a quiet
  /// spell.
  /// </summary>
  private float _lastNarrativeLoop;
  /// <summary>
  /// Degrees turned since the player last came to a full stop, signed by direction.
  /// </summary>
  private float _rotationAmount;
  /// <summary>
  /// Sign of the last forward or strafe input; Movement zeroes one when it sets the other, and a
  /// bump pushes the player back along them.
  /// </summary>
  private int _movingDirection, _strafeDirection;
  /// <summary>
  /// Goal index into the room's goal list, clamped to the last goal when it runs past the end.
  /// </summary>
  private int _path;
  /// <summary>
  /// _interactionOnHold buffers an Interaction press made while narration plays; _interacted is
  /// consumed by a single trigger interaction.
  /// </summary>
  private bool _interacted, _scanned, _interactionOnHold;
  private bool _paused;
  private bool _rotationLocked;
  private Transform _roomTransform;
  private GameObject _goal;

  private List<GameObject> _pulseObjects;

  private Room _room;
  private ScanHelper _pulseInfo;
  private FloorProperty _floor;
  private SoundObject _emitter;

  [EventRef] [SerializeField] private string _pulseEvent;
  [EventRef] [SerializeField] private string _feetEvent;
  [EventRef] [SerializeField] private string _introEvent;
  [EventRef] [SerializeField] private string _breathingEvent;

  private EventInstance _sound, _pulseSfx, _music, _feet, _breathing, _error, _rotationBlock;
  /// <summary>
  /// Scratch value reused by every getPlaybackState call, so each read overwrites the last.
  /// </summary>
  private PLAYBACK_STATE _soundState;

  [SerializeField] private bool _playIntro;
  [SerializeField] private float _breakSpeed = 5.5f;
  [SerializeField] private float _acceleration = 1.64f;
  [SerializeField] private float _topSpeed = 1.7f;

  [SerializeField] private GameManager _manager;

  /// <summary>
  /// Debug toggle (key G) that enables the 180-degree turn limit; _rotationLocked records that the
  /// limit was hit.
  /// </summary>
  private bool _rotationLock;

  private void Awake()
  {
    _movingDirection = 1;
    _speed = 0f;
    _path = 0;

    _scanned = false;
    _lastNarrativeLoop = Time.time;

    _narrativeLoopTime = -1f;

    _pulseObjects = new List<GameObject>();

    _body = gameObject.GetComponent<Rigidbody>();

    if (_manager == null)
      _manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

    // Falls back to a fixed event path when no intro event is assigned.
    _sound = RuntimeManager.CreateInstance(
      string.IsNullOrEmpty(_introEvent) ? "event:/cutscenes/bedroon/intro" : _introEvent
    );

    _breathing = RuntimeManager.CreateInstance(_breathingEvent);
    _feet = RuntimeManager.CreateInstance(_feetEvent);
    // Same event in two instances, so the error and turn-block sounds can play independently.
    _error = RuntimeManager.CreateInstance("event:/sfx/error");
    _rotationBlock = RuntimeManager.CreateInstance("event:/sfx/error");

    // Attaching makes each instance's 3D position follow the player's body.
    RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
    RuntimeManager.AttachInstanceToGameObject(_feet, transform, _body);
    RuntimeManager.AttachInstanceToGameObject(_breathing, transform, _body);
    RuntimeManager.AttachInstanceToGameObject(_error, transform, _body);
    RuntimeManager.AttachInstanceToGameObject(_rotationBlock, transform, _body);
  }

  private void Start()
  {
    _breathing.start();
    _sound.start();
    // Releasing right after start lets FMOD free the instance once it finishes; the handle is
    // still polled until then.
    _sound.release();
    _breathing.setParameterValue("type", 0f);

    if (Debug.isDebugBuild)
      print("Breathing type is 0");
  }

  private void LateUpdate() { }

  private void FixedUpdate()
  {
    _sound.getPlaybackState(out _soundState);
    // Music is handled only once the shared sound (intro or narration) has stopped.
    if (_soundState != PLAYBACK_STATE.STOPPED) return;

    VerifyTarget();
  }

  private void VerifyTarget()
  {
    // _music counts as absent while it compares equal to null, and that selects the creation
    // branch below.
    bool firstTime = _music == null;

    if (_room == null)
      return;

    if (_room.hasNarrativeLoop())
      _narrativeLoopTime = _room.getRepetitionTime();

    if (string.IsNullOrEmpty(_room._event))
      return;

    _room._currentGoal = _path;

    // For example, with three goals and _path 5, goal index 2 is used.
    if (_room._goals.Count > 0)
      _goal = _room._goals[Mathf.Min(_path, _room._goals.Count - 1)];

    // While the selected goal is inactive, the music is stopped on every tick and never recreated,
    // until the goal changes.
    if (_goal != null && !_goal.activeSelf && !firstTime)
    {
      _music.stop(STOP_MODE.IMMEDIATE);
    }
    else
    {
      if (!firstTime)
      {
        _music.getPlaybackState(out _soundState);
        _music.set3DAttributes(transform.To3DAttributes());
      }

      // A stopped instance is released and replaced with one carrying the room's current state and
      // room number.
      if (_soundState == PLAYBACK_STATE.STOPPED || firstTime)
      {
        if (!firstTime)
          _music.release();

        _music = RuntimeManager.CreateInstance(_room._event);
        _music.setParameterValue(_room._conditionalParameter, _room.getState());
        _music.setParameterValue("cutscene", _room.getRoom());
        _music.set3DAttributes(transform.To3DAttributes());
        _music.start();

        if (Debug.isDebugBuild)
        {
          print("Started new bg " + _room._event);

          if (_goal != null)
            print("Room Goal: " + _goal.name + "(" + _path + ")");
        }

        // Steering waits for the next tick, after the new instance has started.
        return;
      }

      if (_goal != null)
        DirectiveMusicHelper();
    }
  }

  private void DirectiveMusicHelper()
  {
    float angDir = AngleToGoal();

    // Distance fades in only when facing within 8 degrees: 6 units gives 1, 19 gives 0.5, 32 gives
    // 0. The value is not clamped, so nearer than 6 exceeds 1 and beyond 32 goes negative.
    if (angDir == 4f)
      _music.setParameterValue("proxObjective", 1f - (Vector3.Distance(_pos, _targetPos) - 6f) / 26f);

    _music.setParameterValue("angDir", angDir);
  }

  private float AngleToGoal()
  {
    // Flattening drops height differences; Vector3.Angle yields 0 to 180, so every angle lands in
    // exactly one bucket, for example 100 degrees lands in 1.
    _pos.Set(transform.position.x, 0f, transform.position.z);
    _currentDir.Set(transform.forward.x, 0f, transform.forward.z);
    _targetPos.Set(_goal.transform.position.x, 0f, _goal.transform.position.z);

    float ang = Vector3.Angle(_currentDir, _targetPos - _pos), res = 0f;

    // The facing angle is bucketed from 0 (behind) to 4 (straight ahead), an angle of exactly 0
    // included.
    if(ang > 130f && ang <= 180f)
      res = 0f;
    else if (ang > 90f && ang <= 130f)
      res = 1f;
    else if (ang > 40f && ang <= 90f)
      res = 2f;
    else if (ang > 8f && ang <= 40f)
      res = 3f;
    else if (ang >= 0f && ang <= 8f)
      res = 4f;

    return res;
  }

  // Update is called once per frame
  private void Update()
  {
    // Keeps whichever instance _sound holds positioned at the player.
    _sound.set3DAttributes(transform.To3DAttributes());

    if (Input.GetButtonDown("Return"))
    {
      _manager.Restart();
    }
    else if (Input.GetButtonDown("Cancel"))
    {
      StartCoroutine(_manager.Quit(5f));
    }
    else if (Input.GetButtonDown("Submit"))
    {
      _paused = !_paused;
      _manager.PauseGame();
    }
    else if (Debug.isDebugBuild)
    {
      if (Input.GetKeyDown(KeyCode.G))
      {
        _rotationLock = !_rotationLock;
        return;
      }
      else if (Input.GetKeyDown(KeyCode.O))
      {
        _manager.ToggleVisual();
        return;
      }
      else if (Input.GetKeyDown(KeyCode.C))
      {
        StopPulse();
        _lastNarrativeLoop = Time.time;
        return;
      }
    }

    // Pressing Pulse again during a pulse cancels it.
    if (Input.GetButtonDown("Pulse") && _scanned)
    {
      StopPulse();
      return;
    }

    _sound.getPlaybackState(out _soundState);

    // While narration plays or time is frozen, the player is held still: an interaction press is
    // buffered, a key press sounds the error cue unless it is already playing, and speed drops to
    // zero.
    if (_soundState != PLAYBACK_STATE.STOPPED || Time.timeScale == 0f)
    {
      if (Input.GetButtonDown("Interaction"))
      {
        _interactionOnHold = true;
      }

      _error.getPlaybackState(out _soundState);
      if (Input.anyKeyDown && _soundState == PLAYBACK_STATE.STOPPED)
      {
        _error.start();
      }

      _feet.stop(STOP_MODE.IMMEDIATE);
      _breathing.setParameterValue("type", 0f);
      _speed = 0f;

      return;
    }

    // For example, with a loop time of 20 and the last reset at 100, the loop replays once
    // Time.time passes 120 with no movement.
    if (_narrativeLoopTime > 0f && Time.time - _lastNarrativeLoop > _narrativeLoopTime)
    {
      _lastNarrativeLoop = Time.time;

      _sound = RuntimeManager.CreateInstance(_room.getNarrativeLoop());
      RuntimeManager.AttachInstanceToGameObject(_sound, gameObject.transform, _body);
      _sound.start();
      _sound.release();

      if (Debug.isDebugBuild)
        print("Reset narrative loop time since it happened");

      return;
    }

    // Lifts the full freeze set in OnTriggerEnter, which can only happen once the name narration
    // has stopped.
    _body.constraints = RigidbodyConstraints.FreezeRotation;

    // A consumed or buffered press ends the frame without movement; _interacted stays true until a
    // trigger uses it or the button is released.
    if ((Input.GetButtonDown("Interaction") && !_interacted) || _interactionOnHold)
    {
      _interactionOnHold = false;
      _interacted = true;
      return;
    }
    else if (Input.GetButtonUp("Interaction"))
    {
      _interacted = false;
    }

    if (Input.GetButtonDown("Pulse"))
    {
      // A new pulse is refused until the previous queue is empty.
      if (_pulseObjects.Count > 0)
      {
        Debug.LogError("Pulse failed, object list not empty");

        return;
      }

      _scanned = true;

      PulseRoom();

      // Started by name so StopPulse can stop it with StopCoroutine(string).
      StartCoroutine("ProcessPulse");
    }
    else
    {
      if (Debug.isDebugBuild)
      {
        if (Input.GetKeyDown(KeyCode.T))
          StartCoroutine(PulseAhead());

        if (Input.GetKeyDown(KeyCode.R))
          ObjectiveHint();
      }

      Movement();
    }
  }

  /// <summary>
  /// Cuts the narration, empties the queue and ends the pulse; the manager's events follow the
  /// pause flag.
  /// </summary>
  public void StopPulse()
  {
    _sound.stop(STOP_MODE.IMMEDIATE);
    _pulseObjects.Clear();
    StopCoroutine("ProcessPulse");
    _manager.PauseEvents(_paused);

    _scanned = false;
  }

  /// <summary>
  /// Applies the pause flag to the narration and the pulse effect, and reports whether a pulse is
  /// active.
  /// </summary>
  public bool PausePulse()
  {
    _sound.setPaused(_paused);
    if (!object.Equals(_pulseSfx, null))
      _pulseSfx.setPaused(_paused);
    return _scanned;
  }

  private void PulseRoom()
  {
    // Only direct children of the room are visited, each searched through its own hierarchy; this
    // needs _roomTransform, which a collision sets.
    foreach (Transform child in _roomTransform)
    {
      if (child.GetComponentInChildren<ScanHelper>() != null)
        _pulseObjects.Add(child.gameObject);
    }

    // Sorts by bearing measured from straight ahead, sweeping right, then behind, then left. An
    // object 30 degrees right scores 30; one 30 degrees left is over 90 degrees from right, so it
    // scores 330 and comes later.
    _pulseObjects.Sort(
      delegate (GameObject x, GameObject y)
      {
        Vector3 oForward = new Vector3(transform.forward.x, 0f, transform.forward.z),
        oPos = new Vector3(transform.position.x, 0f, transform.position.z);

        // Uses the nearest point of the child's own collider, so each child needs a Collider on
        // itself.
        Vector3 s = x.GetComponent<Collider>().ClosestPointOnBounds(oPos);
        s.y = 0f;
        float xAngle = Vector3.Angle(oForward, s - oPos);
        xAngle = Vector3.Angle(transform.right, s - oPos) > 90f ? 360f - xAngle : xAngle;

        s = y.GetComponent<Collider>().ClosestPointOnBounds(oPos);
        s.y = 0f;
        float yAngle = Vector3.Angle(oForward, s - oPos);
        yAngle = Vector3.Angle(transform.right, s - oPos) > 90f ? 360f - yAngle : yAngle;

        if (xAngle > yAngle)
          return 1;
        else if (yAngle > xAngle)
          return -1;
        else
          return 0;
      }
    );

    _manager.PauseEvents(true);
  }

  private IEnumerator ProcessPulse()
  {
    yield return StartCoroutine(PulseInterface(0));

    if (Debug.isDebugBuild)
      print("Pulse found " + _pulseObjects.Count + " objects");

    // Each pass waits until the previous narration has stopped and the game is unpaused, then pops
    // the first object and plays its effect at the object and its narration at the player.
    while (_pulseObjects.Count > 0)
    {
      _breathing.setParameterValue("type", 0f);
      _sound.getPlaybackState(out _soundState);

      // Keeps the idle timer fresh so the narrative loop cannot break into the pulse.
      _lastNarrativeLoop = Time.time;

      if (_soundState != PLAYBACK_STATE.STOPPED || _paused)
      {
        yield return null;
        continue;
      }

      _pulseInfo = _pulseObjects[0].GetComponentInChildren<ScanHelper>();
      _pulseObjects.RemoveAt(0);

      if (_pulseInfo == null)
      {
        Debug.LogError("<color=red>Pulse object doesn't have pulse info</color>");
        // Missing data aborts the loop, leaving the remaining objects, which is reported below.
        break;
      }

      if (string.IsNullOrEmpty(_pulseInfo._sfx) || string.IsNullOrEmpty(_pulseInfo._narration))
      {
        Debug.LogError("<color=red>Pulse info is empty</color>");
        break;
      }

      _pulseSfx = RuntimeManager.CreateInstance(_pulseInfo._sfx);
      _pulseSfx.set3DAttributes(_pulseInfo.transform.To3DAttributes());
      if (_paused) continue;

      _pulseSfx.start();
      _pulseSfx.release();

      _sound = RuntimeManager.CreateInstance(_pulseInfo._narration);
      RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
      _sound.start();
      _sound.release();
    }

    // Waits out the final narration before the leave cue.
    do
    {
      yield return null;

      _sound.getPlaybackState(out _soundState);
      _lastNarrativeLoop = Time.time;
    }
    while (_soundState != PLAYBACK_STATE.STOPPED || _paused);

    if (_pulseObjects.Count > 0)
      Debug.LogError("<color=red>Left pulse without saying all objects</color>");

    yield return StartCoroutine(PulseInterface(1));

    _scanned = false;
    _manager.PauseEvents(false);
  }

  // direction 0 = entering, 1 = leaving
  private IEnumerator PulseInterface(int direction)
  {
    // Waits at least one frame and until _sound has stopped, then plays the pulse cue with "pulse"
    // set to the direction.
    while (true)
    {
      yield return null;

      _sound.getPlaybackState(out _soundState);
      if (_soundState == PLAYBACK_STATE.STOPPED)
      {
        _sound = RuntimeManager.CreateInstance(_pulseEvent);
        RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
        _sound.setParameterValue("pulse", direction);
        _sound.start();
        _sound.release();

        if (Debug.isDebugBuild)
          print((direction == 0 ? "Entering " : "Leaving ") + "pulse");

        break;
      }
    }

    // The coroutine returns only after the cue itself has finished.
    do
    {
      yield return null;

      _sound.getPlaybackState(out _soundState);
    }
    while (_soundState != PLAYBACK_STATE.STOPPED);
  }

  private IEnumerator PulseAhead()
  {
    string[] tags = { "Objects", "Walls" };

    RaycastHit hit;
    // Casts a box with half extents (0.4, 2, 0.5) up to 10 units ahead, against the two named
    // layers only.
    if (!Physics.BoxCast(transform.position, new Vector3(.4f, 2f, .5f), transform.forward, out hit, Quaternion.identity, 10f, LayerMask.GetMask(tags)))
      yield break;

    print("Box " + hit.collider.name);

    SoundObject named = hit.collider.GetComponentInChildren<SoundObject>();
    string e = named == null ? null : named._nameEvent;
    if (string.IsNullOrEmpty(e))
      yield break;

    // avoid spam
    _manager.PauseEvents(true);

    yield return StartCoroutine(PulseInterface(0));

    _sound = RuntimeManager.CreateInstance(e);

    RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);

    _sound.start();
    _sound.release();

    do
    {
      yield return null;

      _sound.getPlaybackState(out _soundState);
    }
    while (_soundState != PLAYBACK_STATE.STOPPED);

    yield return StartCoroutine(PulseInterface(1));

    _manager.PauseEvents(false);
  }

  private void ObjectiveHint()
  {
    // Plays the error cue when the room has no hint; the "path" parameter selects the hint for the
    // current goal.
    string hint = _room.getObjectiveHint();

    if (string.IsNullOrEmpty(hint))
    {
      _error.start();
      return;
    }

    _sound = RuntimeManager.CreateInstance(hint);
    RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
    _sound.setParameterValue("path", _path);
    _sound.start();
    _sound.release();
  }

  private void Movement()
  {
    //Movement, Left, Right controllers, Down for backward
    float moveDirection = Input.GetAxisRaw("Vertical"), rotationDirection = Input.GetAxisRaw("Rotation"), strafeDirection = Input.GetAxisRaw("Horizontal");

    // A full stop resets the turn counter and lock, so the 180-degree limit counts from the last
    // stop.
    if (moveDirection == 0f && rotationDirection == 0f && strafeDirection == 0f && _speed == 0f)
    {
      _rotationAmount = 0f;
      _rotationLocked = false;
      _feet.stop(STOP_MODE.IMMEDIATE);

      return;
    }

    if (moveDirection != 0f)
    {
      // Acceleration is added per frame without deltaTime: from rest, one frame gives 1.64 and the
      // next 3.28, which the clamp cuts to 1.7.
      _speed += moveDirection * _acceleration;
      _movingDirection = (int)moveDirection;
      _strafeDirection = 0;
    }
    else if (_speed * moveDirection < 0f)
    {
      _speed += (_breakSpeed * moveDirection) * Time.deltaTime;
    }
    else if (_speed != 0f)
    {
      // Braking toward zero: at 1.7 with a deltaTime of 0.02, speed drops 0.11 per frame. The
      // clamp keeps it from reversing, and after strafing (_movingDirection 0) the Min zeroes any
      // positive speed at once.
      _speed -= (_breakSpeed * Time.deltaTime) * _movingDirection;
      _speed = _movingDirection == 1 ? Mathf.Max(_speed, 0f) : Mathf.Min(_speed, 0f);
    }

    _speed = Mathf.Clamp(_speed, -_topSpeed, _topSpeed);
    _body.velocity = transform.forward * _speed;

    // Strafing replaces the forward velocity at the raw axis speed, only when there is no forward
    // input.
    if (strafeDirection != 0f && moveDirection == 0)
    {
      _body.velocity = transform.right * strafeDirection;
      _strafeDirection = (int)strafeDirection;
      _movingDirection = 0;
    }

    if (rotationDirection != 0f)
    {
      // Turning runs at 50 degrees per second, so holding the axis for 3.6 seconds reaches 180.
      _rotationAmount += rotationDirection * Time.deltaTime * 50;

      // With the debug lock off, turning always applies. With it on, turning stops beyond 180
      // degrees either way, and the block cue plays once.
      if ((Mathf.Abs(_rotationAmount) < 180f && !_rotationLocked) || !_rotationLock)
      {
        transform.Rotate(Vector3.up * rotationDirection * Time.deltaTime * 50);
      }
      else if (Mathf.Abs(_rotationAmount) > 180f && !_rotationLocked)
      {
        _rotationLocked = true;
        _rotationBlock.start();
        _feet.stop(STOP_MODE.IMMEDIATE);
      }
    }

    _breathing.setParameterValue("speed", _body.velocity.magnitude);
    _breathing.setParameterValue("rotating", rotationDirection);

    _feet.setParameterValue("type", Mathf.Abs(rotationDirection));

    // Footsteps start when turning at full axis or moving at 1 unit/s or faster, and either resets
    // the idle timer.
    if ((Mathf.Abs(rotationDirection) == 1f && !_rotationLocked) || _body.velocity.magnitude >= 1f)
    {
      _lastNarrativeLoop = Time.time;

      _feet.getPlaybackState(out _soundState);
      if (_soundState == PLAYBACK_STATE.STOPPED)
        _feet.start();
    }
  }

  private void OnCollisionEnter(Collision collision)
  {
    var obj = collision.gameObject;

    if (Debug.isDebugBuild)
      print("Collision (Enter) between " + obj.name + " and " + name);

    // The room is the collided object's parent; entering a new one disables the loop until
    // VerifyTarget reads the room's repetition time.
    if (!collision.transform.parent.Equals(_roomTransform) || _roomTransform == null)
    {
      _roomTransform = collision.transform.parent;
      _room = _roomTransform.GetComponent<Room>();

      _narrativeLoopTime = -1f;
      _lastNarrativeLoop = Time.time;

      if (Debug.isDebugBuild)
        print("Narrative Loop reset on room change");
    }

    _floor = obj.GetComponent<FloorProperty>();

    // Floors only set the footstep terrain and skip the emitter handling.
    if (_floor != null)
    {
      _feet.setParameterValue("terrain", _floor._value);
      return;
    }

    _emitter = obj.GetComponent<SoundObject>();

    if (_emitter == null)
      return;

    if (Debug.isDebugBuild)
      print("Emitter/Collided(Enter) with: " + _emitter.name + " | Value: " + _emitter._state);

    _sound.stop(STOP_MODE.IMMEDIATE);
    _sound.release();

    _interacted = false;

    // A narrative event is created and attached only if the emitter accepts a "collision"
    // interaction, and it is left unstarted here.
    if (!string.IsNullOrEmpty(_emitter._narrativeEvent) && _emitter.Interaction("collision"))
    {
      _sound = RuntimeManager.CreateInstance(_emitter._narrativeEvent);
      RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
    }
    else if (!string.IsNullOrEmpty(_emitter._bumpEvent))
    {
      _sound = RuntimeManager.CreateInstance(_emitter._bumpEvent);
      print(_strafeDirection + " " + _movingDirection);
      print(transform.right * _strafeDirection);
      print(transform.forward * _movingDirection);
      // Pushes back against the last input: moving forward gives an instant 2.3 units/s backward,
      // and strafing right pushes left.
      _body.AddForce((transform.forward * _movingDirection + transform.right * _strafeDirection) * -2.3f,
                      ForceMode.VelocityChange);
      StartSound();
    }
  }

  private void OnTriggerStay(Collider other)
  {
    _emitter = other.GetComponent<SoundObject>();

    // One Interaction press yields at most one interaction, and only while inside an emitter's
    // trigger that accepts it; the narration is created but not started here.
    if (_emitter == null || !_interacted || !_emitter.Interaction("interaction"))
      return;

    if (Debug.isDebugBuild)
      print("Interacted(Stay) with: " + _emitter.name + ", state is " + _emitter._state);

    _sound.stop(STOP_MODE.IMMEDIATE);
    _sound.release();

    if (!string.IsNullOrEmpty(_emitter._narrativeEvent))
    {
      _sound = RuntimeManager.CreateInstance(_emitter._narrativeEvent);
      RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
    }

    _interacted = false;
  }

  private void OnTriggerEnter(Collider other)
  {
    _emitter = other.GetComponent<SoundObject>();

    // 5 lies outside the 0 to 4 bearing buckets and marks arrival at the goal.
    if(other.gameObject.Equals(_goal))
      _music.setParameterValue("angDir", 5f); // reached goal

    if (_emitter == null || _emitter.NoHint() || !_emitter._needInteraction)
      return;

    RuntimeManager.PlayOneShot(_emitter._hint, transform.position);
    if (string.IsNullOrEmpty(_emitter._nameEvent))
      return;

    // Freezes the player while the name narration plays; Update lifts the freeze once it stops.
    _body.constraints = RigidbodyConstraints.FreezeAll;

    _sound = RuntimeManager.CreateInstance(_emitter._nameEvent);
    RuntimeManager.AttachInstanceToGameObject(_sound, transform, _body);
    _sound.setParameterValue("hint", 1f);
    _sound.start();
    _sound.release();
  }

  /// <summary>
  /// Applies to whichever instance _sound currently holds.
  /// </summary>
  public void SetNarrativeParam(string name, float value)
  {
    if (Debug.isDebugBuild)
      print("Player narrative sound, setting " + name + " to " + value);

    _sound.setParameterValue(name, value);
  }

  private void OnDisable()
  {
    // Disabling tears down the audio the same way as destruction.
    OnDestroy();
  }

  private void OnDestroy()
  {
    _sound.stop(STOP_MODE.IMMEDIATE);
    _feet.stop(STOP_MODE.IMMEDIATE);
    _error.stop(STOP_MODE.IMMEDIATE);
    _breathing.stop(STOP_MODE.IMMEDIATE);
    _rotationBlock.stop(STOP_MODE.IMMEDIATE);

    _sound.release();
    _feet.release();
    _error.release();
    _breathing.release();
    _rotationBlock.release();

    print("Destroyed Player");
    // Music and pulse teardown run only when _music does not compare equal to null.
    if (object.Equals(_music, null))
      return;

    _music.stop(STOP_MODE.IMMEDIATE);
    _music.release();
    StopPulse();
  }

  /// <summary>
  /// Starts the pending _sound and marks it for release when it ends.
  /// </summary>
  public void StartSound()
  {
    _sound.start();
    _sound.release();
  }

  /// <summary>
  /// VerifyTarget picks up the next goal on its next tick, and ObjectiveHint uses it as well.
  /// </summary>
  public void IncrementPath()
  {
    _path++;
  }

  /// <summary>
  /// With an immediate stop the state reads STOPPED, so VerifyTarget recreates the music next tick
  /// unless the goal is inactive or no room is set.
  /// </summary>
  public void StopBG()
  {
    if (Debug.isDebugBuild)
      print("<color=yellow>Stop bg</color>");

    if (!object.Equals(_music, null))
      _music.stop(STOP_MODE.IMMEDIATE);
  }

  public void ResetRoom()
  {
    if(Debug.isDebugBuild)
    print("<color=yellow>Reset room</color>");

    // With no room, VerifyTarget returns early, so music management and the narrative loop stay
    // off until a collision sets a room.
    _room = null;
    _narrativeLoopTime = -1f;
  }
}
