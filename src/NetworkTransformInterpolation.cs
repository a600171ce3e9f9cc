/*
 * Smooths the position of a remote networked object by predicting a short path past its latest
 * received positions. The owner sends only its position. Each received sample goes into a
 * newest-first buffer, and its delay feeds a rolling average ping and jitter. Once five samples
 * have arrived, a segment is built from the currently rendered position to a point projected past
 * the newest sample. Update moves the object along that segment by network time and, when it ends,
 * chains up to four more segments, each predicted from the previous one. The average ping sets the
 * back time, chosen again after every ten samples.
 */
using UnityEngine;


public class NetworkTransformInterpolation : Photon.MonoBehaviour
{
    public PlayerController m_MyController;

    public struct NetworkTransformState
    {
        public double timestamp;
        public double receivedTimeStamp;
        public Vector3 pos;
        public Vector3 velocity;
        public Quaternion rot;
        public Vector3 angularVelocity;
    }

    /// <summary>
    /// One straight timed segment. The t1/t2 fields are the rt1/rt2 times pushed forward by the
    /// back time, and l1 is their span, so the blend fraction runs from 0 at t1 to 1 at t2.
    /// </summary>
    public class PathPoint
    {
        public Vector3 pos1;
        public Vector3 pos2;
        public Quaternion rot1;
        public Quaternion rot2;
        public double t1;
        public double t2;
        public double rt1;
        public double rt2;
        public double l1;
        public double length;

        public double end
        {
            get
            {
                return t2;
            }
        }

        /// <summary>
        /// Because l1 equals rt2 - rt1, it also equals t2 - t1. The warning is only logged, and the
        /// times are still stored.
        /// </summary>
        public void SetTime(double pt1, double pt2, double interpolateBackTime)
        {
            if (pt1 > pt2)
            {
                Util.Log("**** Extrapolation Start time after end time ****");
            }
            rt1 = pt1;
            rt2 = pt2;
            t1 = rt1 + interpolateBackTime;
            t2 = rt2 + interpolateBackTime;
            l1 = rt2 - rt1;
        }

        /// <summary>
        /// Holds at pos1 before the segment and at pos2 after it, so a late Update never overshoots
        /// the predicted end point.
        /// </summary>
        public Vector3 CurrentPos(double currTime)
        {
            if (currTime < t1)
            {
                return pos1;
            }
            else if (currTime < t2)
            {
                return Vector3.Lerp(pos1, pos2, (float)((currTime - t1) / l1));
            }
            return pos2;
        }

        public Quaternion CurrentRot(double currTime)
        {
            if (currTime < t1)
            {
                return rot1;
            }
            else if (currTime < t2)
            {
                return Quaternion.Slerp(rot1, rot2, (float)((currTime - t1) / l1));
            }
            return rot2;
        }
    }

    /// <summary>
    /// Slots 0 to bufferLength-1 hold received states, newest at 0. Slots bufferLength+k hold the
    /// end point predicted for path segment k, which lets segment k+1 chain from it.
    /// </summary>
    NetworkTransformState[] buffer = new NetworkTransformState[13];
    int bufferLength = 6;
    int bufferCurrent = 12;

    private bool running;

    private Vector3 lastPos = new Vector3();

    private Quaternion lastRot = new Quaternion();

    private double lastTime;

    /// <summary>
    /// The number of received states in the buffer, capped at bufferLength.
    /// </summary>
    private int statesCount;

    private PathPoint[] path = new PathPoint[5];
    private int pathLength = 5;
    /// <summary>
    /// The index of the segment being played; -1 means no segment is active, and the object stays
    /// put.
    /// </summary>
    private int pathCurr = -1;

    /// <summary>
    /// Sending period in milliseconds. It is converted to seconds when the extrapolation period is
    /// set.
    /// </summary>
    public static readonly float sendingPeriod = 100;

    /// <summary>
    /// Seconds. It starts at 0.1 and is then replaced by UpdateValues after every ten samples.
    /// </summary>
    private double interpolationBackTime = 0.1;
    private double extrapolatePeriod = 100;
    private readonly int averagePingCount = 10;
    private double averagePing;
    private int pingCount;
    private double[] pingValues;
    private double pingSum;
    private int pingValueIndex;
    private int pingLastIndex;

    private double averageJitter;
    private double[] jitterValues;
    private double jitterSum;

    void Awake()
    {
        // Only remote copies of this object need interpolation.
        enabled = !photonView.isMine;
    }

    // Use this for initialization
    void Start()
    {
        m_MyController = GetComponent<PlayerController>();
        StartReceiving();
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            Vector3 pos = transform.position;
            stream.Serialize(ref pos);
        }
        else
        {
            // Only position and sender time are filled in. Velocity and rotation stay at their
            // defaults.
            Vector3 pos = Vector3.zero;
            stream.Serialize(ref pos);
            NetworkTransformState ntState;
            ntState = new NetworkTransformState();
            ntState.timestamp = info.timestamp;
            ntState.pos = pos;
            ReceivedTransform(ntState);
        }
    }

    public void StartReceiving()
    {
        pingValues = new double[averagePingCount];
        jitterValues = new double[averagePingCount];
        pingCount = 0;
        pingValueIndex = 0;
        pingSum = 0;
        for (int i = 0; i < averagePingCount; i++)
        {
            pingValues[i] = 0;
            jitterValues[i] = 0;
        }
        for (int i = 0; i < pathLength; i++)
        {
            path[i] = new PathPoint();
            // Fills the predicted-point slots bufferLength to bufferLength+4, which
            // ExtrapolatePosition reads when chaining segments.
            buffer[bufferLength + i] = new NetworkTransformState();
        }

        turnNone = Quaternion.FromToRotation(Vector3.up, Vector3.up);
        lastPos = transform.position;
        lastRot = transform.rotation;
        lastTime = PhotonNetwork.time;
        running = true;
    }
    Quaternion turnNone;

    void Update()
    {
        if (pathCurr > -1)
        {
            // When the current segment's end time passes, the next segment is built, starting from
            // where the object was last drawn. After segment 4, pathCurr becomes -1 and movement
            // stops until another sample arrives.
            if (PhotonNetwork.time > path[pathCurr].end)
            {
                pathCurr++;
                if (pathCurr < pathLength)
                {
                    ExtrapolatePosition(pathCurr, extrapolatePeriod);
                }
                else
                {
                    pathCurr = -1;
                }
                Util.Log("2nd extrap called");
            }
            if (pathCurr > -1)
            {
                transform.position = path[pathCurr].CurrentPos(PhotonNetwork.time);
            }
        }
        else
        {
            Util.Log("Exceed extrapolation: " + PhotonNetwork.time);
        }
        // These values are the start point and start time of the next segment ExtrapolatePosition
        // builds.
        lastPos = transform.position;
        lastRot = transform.rotation;
        lastTime = PhotonNetwork.time;
    }

    int logID = 0;
    public bool showExtrapolation;
    public void ReceivedTransform(NetworkTransformState ntransform)
    {
        if (!running)
        {
            return;
        }

        // Drops a sample older than the newest buffered one once more than one state is held. An
        // equal timestamp passes this check.
        if (statesCount > 1 && ntransform.timestamp < buffer[0].timestamp)
        {
            return;
        }


        // The first five samples snap the object to the received position, because no segment is
        // built until five exist.
        if (statesCount < 5)
        {
            transform.position = ntransform.pos;
        }

        for (int i = bufferLength - 1; i >= 1; i--)
        {
            buffer[i] = buffer[i - 1];
        }
        ntransform.receivedTimeStamp = PhotonNetwork.time;
        buffer[0] = ntransform;

        int currTrajOld = currTraj;
        currTraj++;
        if (currTraj == trajCount)
        {
            currTraj = 0;
        }

        // The delay is network time now minus the sender's timestamp, in seconds.
        double timestamp = PhotonNetwork.time - ntransform.timestamp;
        CalculateAveragePing(timestamp);
        statesCount = Mathf.Min(statesCount + 1, bufferLength);
        logID++;
        // Every new sample restarts playback at segment 0, built from the rendered position, so
        // the object bends toward the new data instead of jumping. The period is 100 × 1.7 / 1000
        // = 0.17 s.
        if (statesCount > 4)
        {
            pathCurr = 0;
            extrapolatePeriod = (double)sendingPeriod * 1.7 / 1000.0;
            ExtrapolatePosition(0, extrapolatePeriod);
        }
    }

    /// <summary>
    /// Segment 0 uses the four newest received states. Each later segment k treats the predicted
    /// point of segment k-1 as its newest state and shifts the received states back one place.
    /// </summary>
    public void ExtrapolatePosition(int pathId, double duration)
    {
        int i0 = 0;
        int i1 = 0;
        int i2 = 0;
        int i3 = 0;
        switch (pathId)
        {
            case 0:
                i0 = 0;
                i1 = 1;
                i2 = 2;
                i3 = 3;
                break;
            case 1:
                i0 = bufferLength;
                i1 = 0;
                i2 = 1;
                i3 = 2;
                break;
            case 2:
                i0 = bufferLength + 1;
                i1 = bufferLength;
                i2 = 0;
                i3 = 1;
                break;
            case 3:
                i0 = bufferLength + 2;
                i1 = bufferLength + 1;
                i2 = bufferLength;
                i3 = 0;
                break;
            case 4:
                i0 = bufferLength + 3;
                i1 = bufferLength + 2;
                i2 = bufferLength + 1;
                i3 = bufferLength;
                break;
        }

        NetworkTransformState next = buffer[i0];
        NetworkTransformState current = buffer[i1];
        NetworkTransformState last = buffer[i2];
        NetworkTransformState old = buffer[i3];

        // Start is lastTime shifted back by interpolationBackTime, and SetTime adds it again, so
        // the segment begins at the last rendered moment. With sendingPeriod 100 ms and duration 0.17 s,
        // the end lies 0.17 s after the newest sample plus the back time.
        path[pathId].SetTime(lastTime - interpolationBackTime, next.timestamp + duration, interpolationBackTime);
        // The prediction length as a multiple of the last sample gap. For a 0.1 s gap and 0.17 s
        // duration, d1 is 1.7. For chained segments the gap equals the duration, so d1 is 1.
        float d1 = (float)(duration / (next.timestamp - current.timestamp));

        path[pathId].pos1 = lastPos;
        Vector3 nextTraj = next.pos - current.pos;
        Vector3 currentTraj = current.pos - last.pos;
        Vector3 lastTraj = last.pos - old.pos;
        Vector3 diff;
        Vector3 targetTraj = nextTraj.normalized;
        float vNext = nextTraj.magnitude / (float)(next.timestamp - current.timestamp);
        float vCurr = currentTraj.magnitude / (float)(current.timestamp - last.timestamp);
        float vDiff = vNext - vCurr;
        float acc = vDiff / (float)(next.timestamp - current.timestamp);
        double period = next.timestamp - current.timestamp;

        Quaternion q = Quaternion.FromToRotation(currentTraj.normalized, nextTraj.normalized);


        // Bends the heading by the latest change in direction, scaled by d1. With no turn, diff is
        // zero and the heading stays on nextTraj.
        diff = nextTraj.normalized - currentTraj.normalized;
        diff *= d1;
        targetTraj = (nextTraj + diff).normalized;

        // Projects at the latest speed. For example, next (1,0,0), current (0,0,0) and a 0.1 s gap
        // give 10 units/s, so a straight path reaches (2.7,0,0) after 0.17 s.
        float d = vNext * (float)duration;
        path[pathId].pos2 = next.pos + targetTraj * d;
        path[pathId].rot1 = lastRot;

        // Stores the prediction with its unshifted time rt2, matching received timestamps, so the
        // next segment measures its gap from it.
        buffer[bufferLength + pathId].pos = path[pathId].pos2;
        buffer[bufferLength + pathId].timestamp = path[pathId].rt2;
    }

    /// <summary>
    /// Folds current into about ±180 when it is up to one turn out, scales it, adds target, and
    /// wraps into [0,360). For example, current 270, target 10 and scale 0.5 give -90, then -45,
    /// then -35, and the result is 325. C# % keeps the dividend's sign, hence the final add.
    /// </summary>
    public float ShortestRot(float current, float target, float scale) 
    {
        float mod;
        if (current > 180)
        {
            mod = current - 360;
        }
        else if (current < -180)
        {
            mod = current + 360;
        }
        else
        {
            mod = current;
        }
        mod *= scale;
        mod = (mod + target) % 360;
        if (mod < 0)
        {
            mod += 360;
        }
        return mod;
    }

    private int currTraj = -1;
    public double AveragePing
    {
        get
        {
            return averagePing;
        }
    }

    public double AverageJitter
    {
        get
        {
            return averageJitter;
        }
    }

    /// <summary>
    /// A ring of averagePingCount samples. The sum is always divided by the full count, so one 0.2
    /// s sample first reports an average of 0.02 s.
    /// </summary>
    private void CalculateAveragePing(double ping)
    {
        //Subtract most previos value (to be replaced)
        pingSum -= pingValues[pingValueIndex];
        //Add new Ping Value
        pingSum += ping;
        // Replace last value with new Ping value
        pingValues[pingValueIndex] = ping;

        // Divide the Sum by all the values
        averagePing = pingSum / averagePingCount;

        //Jitter
        jitterSum -= jitterValues[pingValueIndex];
        // The new ping is already stored, so on the first call pingLastIndex equals pingValueIndex
        // and jitter is 0. Later calls take the absolute difference from the previous ping.
        double jitter = ping - pingValues[pingLastIndex];
        if (jitter < 0)
            jitter *= -1;
        jitterValues[pingValueIndex] = jitter;
        jitterSum += jitter;
        averageJitter = jitterSum / averagePingCount;
        pingLastIndex = pingValueIndex;

        // Increase the PingValueIndex for next update
        pingValueIndex++;
        // Move to the first value to update it
        if (pingValueIndex >= averagePingCount)
        {
            pingValueIndex = 0;
            UpdateValues();
        }
    }

    private void UpdateValues()
    {
        // Picks a back time at or above the average ping, from fixed steps in milliseconds;
        // anything at 600 or more uses 1100. It is kept in seconds, as PhotonNetwork.time is.
        double averagePing = this.averagePing * 1000.0;
        // For example, an average of 0.09 s is 90 ms, which falls in the under-120 step and gives
        // a back time of 0.12 s.
        if (averagePing < 40)
        {
            interpolationBackTime = 40;
        }
        else if (averagePing < 80)
        {
            interpolationBackTime = 80;
        }
        else if (averagePing < 120)
        {
            interpolationBackTime = 120;
        }
        else if (averagePing < 170)
        {
            interpolationBackTime = 170;
        }
        else if (averagePing < 250)
        {
            interpolationBackTime = 250;
        }
        else if (averagePing < 400)
        {
            interpolationBackTime = 400;
        }
        else if (averagePing < 600)
        {
            interpolationBackTime = 600;
        }
        else
        {
            interpolationBackTime = 1100;
        }
        interpolationBackTime /= 1000.0;
    }

    Color[] trajColor = new Color[10];

    /// <summary>
    /// Makes a trigger cube so debug markers do not block physics contacts.
    /// </summary>
    public GameObject CreateCube(Vector3 pos, Quaternion rot, float size, Color colour)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.collider.isTrigger = true;
        go.transform.position = pos;
        go.transform.rotation = rot;
        go.transform.localScale = new Vector3(size, size, size);
        go.renderer.material.color = colour;
        return go;
    }

    /// <summary>
    /// Draws a bar between two points. Its length uses only the horizontal x/z distance. LookAt
    /// aims it at pos2, then it is moved forward half its length to centre it and raised half the
    /// height. Posts are added at both ends.
    /// </summary>
    public void CreateVector(Vector3 pos1, Vector3 pos2, float size, float height, Color colour)
    {
        Vector3 traj = pos2 - pos1;
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.collider.isTrigger = true;
        go.transform.position = pos1;
        float dist = Mathf.Sqrt(traj.x * traj.x + traj.z * traj.z);
        go.transform.localScale = (new Vector3(size, size, dist));
        go.transform.LookAt(pos2);
        go.transform.position += go.transform.forward * (dist / 2);
        go.transform.position += go.transform.up * (height / 2);
        go.renderer.material.color = colour;

        GameObject go1 = CreateCube(pos1, go.transform.rotation, size, colour);
        go1.transform.localScale = new Vector3(size, height, size);
        GameObject go2 = CreateCube(pos2, go.transform.rotation, size, colour);
        go2.transform.localScale = new Vector3(size, height, size);
    }

    /// <summary>
    /// Strips whole multiples of 10000 and keeps the fraction, so 123456.7 gives 3456.7. The cast
    /// truncates toward zero, so -12345 gives -2345.
    /// </summary>
    public double stf(double ltf)
    {
        long ld = (long)(ltf / 10000);
        return ltf - ld * 10000;
    }

    /// <summary>
    /// currTraj cycles from 0 to trajCount-1, advancing once per received sample.
    /// </summary>
    int trajCount = 5;
}
