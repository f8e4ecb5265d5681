using System;
using System.Collections.Generic;
using UnityEngine;

public enum BufferType
{
    Persistent,
    DoubleTimes,
    Accelerate
}

public class BufferInfo
{
    public float value;
    public double remainingTime;
}

/// <summary>
/// Timed boosts: value is a fraction (1 = +100%). The buffers are kept across scene loads and
/// count down while the merge scene runs.
/// </summary>
public class BufferManager : MonoBehaviour
{
    public static BufferManager Instance;
    static Dictionary<BufferType, BufferInfo> buffers = new Dictionary<BufferType, BufferInfo>();
    public event Action OnBufferChange;

    private void Awake() { Instance = this; }

    public BufferInfo GetBuffer(BufferType type)
    {
        if (!buffers.TryGetValue(type, out var info))
        {
            buffers[type] = info = new BufferInfo();
        }
        return info;
    }

    public bool HasBuffer(BufferType type) => GetBuffer(type).remainingTime > 0;

    /// <summary>
    /// DoubleTimes and Accelerate add 1 to the given value; Persistent is the value alone.
    /// </summary>
    public void AddBuffer(BufferType type, float value, double seconds)
    {
        var info = GetBuffer(type);
        info.value = (type == BufferType.Persistent ? 0 : 1) + value;
        info.remainingTime = seconds;
        OnBufferChange?.Invoke();
    }

    void Update()
    {
        foreach (var info in buffers.Values)
        {
            if (info.remainingTime > 0 && (info.remainingTime -= Time.deltaTime) <= 0)
            {
                info.remainingTime = 0;
                info.value = 0;
                OnBufferChange?.Invoke();
            }
        }
    }
}
