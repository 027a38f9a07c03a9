using UnityEngine;

/// <summary>
/// Adds a custom DSP at the tail of the master channel group. Its read callback passes the input
/// channel count through.
/// </summary>
public class AudioSpectrumDisplay : MonoBehaviour 
{
    private FMOD.DSP _dsp;
    private FMOD.DSP_READCALLBACK _readCallback;                     // Kept here so the callback the DSP calls is not collected.
    private FMOD.ChannelGroup _channelGroup;
    private LineRenderer _lineRenderer;                              // Line renderer component that will be used to display the waveform.
    private Vector3 _pos;
    private System.IntPtr _data;

    private int _windowSize;
    private uint _length;
    private float[][] _spectrumData;

    private const float WIDTH = 10f;                                  // Width of the waveform display to be set on the line renderer. 
    private const float HEIGHT = 0.1f;                                // Height of the waveform display to be set on the line renderer.

    // Use this for initialization
    void Start () 
    {
            // Read once, so later window resizes do not change the FFT size.
            _windowSize = Screen.width;
            print("Window Size = " + _windowSize);
            _lineRenderer = gameObject.GetComponent<LineRenderer>(); 
            // HEIGHT sets the line's thickness at both ends.
            _lineRenderer.startWidth = _lineRenderer.endWidth = HEIGHT;

            FMOD.DSP_DESCRIPTION __dspdesc = new FMOD.DSP_DESCRIPTION();
            __dspdesc.read = _readCallback = DSPReadCallback;
            FMODUnity.RuntimeManager.LowlevelSystem.createDSP(ref __dspdesc, ref _dsp);
            _dsp.setParameterInt((int)FMOD.DSP_FFT.WINDOWTYPE,  (int)FMOD.DSP_FFT_WINDOW.HAMMING);            //        Hamming window.Most common window function.Greatly reduced spectral ringing.
            // The window is twice the screen width, e.g. 1920 px gives 3840.
            _dsp.setParameterInt((int)FMOD.DSP_FFT.WINDOWSIZE,  (_windowSize * 2));                           //        Window size.A higher size will give more detail, but will be slower.Recommended value is *2 - ie 128, 256, 512 etc.
            FMODUnity.RuntimeManager.LowlevelSystem.getMasterChannelGroup(out _channelGroup);
            _channelGroup.addDSP((int)FMOD.CHANNELCONTROL_DSP_INDEX.TAIL, _dsp);
    }

    /// <summary>
    /// Only copies the input channel count to the output. The buffers are not touched here.
    /// </summary>
    FMOD.RESULT DSPReadCallback(ref FMOD.DSP_STATE dsp_state, System.IntPtr inbuffer, System.IntPtr outbuffer, uint length, int inchannels, ref int outchannels)
    {
        outchannels = inchannels;
        return FMOD.RESULT.OK;
    }
    
    // Update is called once per frame
    void Update () 
    {
    }

    void OnDestroy()
    {
        _channelGroup.removeDSP(_dsp);
        _dsp.release();
    }
}
