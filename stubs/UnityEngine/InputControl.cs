// Part of the engine stand-in: a plain replacement for the outside input-mapping package (global namespace)
// that the game's Controls class uses; it reads the keys the host holds through UnityEngine.Input.
using UnityEngine;

public sealed class KeyMapping
{
    public string name;
    public KeyCode key;
    public KeyMapping(string name, KeyCode key) { this.name = name; this.key = key; }
}

public sealed class Axis
{
    public string name;
    public KeyCode negative, positive;
    public Axis(string name, KeyCode negative, KeyCode positive) { this.name = name; this.negative = negative; this.positive = positive; }
}

public static class InputControl
{
    public static bool GetButton(KeyMapping b) => b != null && Input.GetKey(b.key);
    public static bool GetButtonDown(KeyMapping b) => b != null && Input.GetKeyDown(b.key);

    // -1, 0 or 1 from the held keys (both held: 0).
    public static float GetAxis(Axis a)
    {
        if (a == null) return 0f;
        float v = 0f;
        if (Input.GetKey(a.negative)) v -= 1f;
        if (Input.GetKey(a.positive)) v += 1f;
        return v;
    }
}
