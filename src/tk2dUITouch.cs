/// <summary> Tk2dui touch. </summary>
public struct tk2dUITouch
{
	/// <summary> The mouse pointer finger identifier. </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;
	/// <summary> The phase. </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private UnityEngine.TouchPhase m_phase;
	/// <summary> Identifier for the finger. </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int m_fingerId;
	/// <summary> The position. </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private UnityEngine.Vector2 m_position;
	/// <summary> The delta position. </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private UnityEngine.Vector2 m_deltaPosition;
	/// <summary> The delta time. </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float m_deltaTime;

	/// <summary> Constructor. </summary>
	/// <param name="_phase">         The phase. </param>
	/// <param name="_fingerId">      Identifier for the finger. </param>
	/// <param name="_position">      The position. </param>
	/// <param name="_deltaPosition"> The delta position. </param>
	/// <param name="_deltaTime">     The delta time. </param>
	public tk2dUITouch(UnityEngine.TouchPhase _phase, int _fingerId, UnityEngine.Vector2 _position, UnityEngine.Vector2 _deltaPosition, float _deltaTime)
	{
		// Plain field copy; every field must be set before the constructor returns because this is
		// a struct.
		m_phase = _phase;
		m_fingerId = _fingerId;
		m_position = _position;
		m_deltaPosition = _deltaPosition;
		m_deltaTime = _deltaTime;
	}

	/// <summary>
	/// Snapshots a Unity touch so the value survives after Input's touch array changes on later
	/// frames.
	/// </summary>
	public tk2dUITouch(UnityEngine.Touch touch)
	{
		this.m_phase = touch.phase;
		this.m_fingerId = touch.fingerId;
		this.m_position = touch.position;
		this.m_deltaPosition = touch.deltaPosition;
		this.m_deltaTime = touch.deltaTime;
	}

	/// <summary> Gets the phase. </summary>
	/// <value> The phase. </value>
	public UnityEngine.TouchPhase phase { get{return m_phase;} private set{m_phase = value;} }
	/// <summary> Gets the identifier of the finger. </summary>
	/// <value> The identifier of the finger. </value>
	public int fingerId { get{return m_fingerId;} private set{m_fingerId = value;} }
	/// <summary> Gets the position. </summary>
	/// <value> The position. </value>
	public UnityEngine.Vector2 position { get{return m_position;} private set{m_position = value;} }
	/// <summary> Gets the delta position. </summary>
	/// <value> The delta position. </value>
	public UnityEngine.Vector2 deltaPosition { get{return m_deltaPosition;} private set{m_deltaPosition = value;} }
	/// <summary> Gets the time of the delta. </summary>
	/// <value> The delta time. </value>
	public float deltaTime { get{return m_deltaTime;} private set{m_deltaTime = value;} }

	/// <summary>
	/// Comma-joined phase, finger, position, delta position and delta time, in that order; Vector2
	/// values print their own commas too, so this does not split cleanly on ','.
	/// </summary>
	public override string ToString()
	{
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
