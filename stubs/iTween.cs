// Stand-in for the iTween animation library: each move is put in its end position at once, with
// no animation. The "From" forms end where the object already is, so they leave it in place.
using System;
using System.Collections;
using UnityEngine;

public static class iTween {
    public static Hashtable Hash(params object[] args) {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { move(target, args, false); }
    public static void MoveUpdate(GameObject target, Hashtable args) { move(target, args, false); }
    public static void MoveBy(GameObject target, Hashtable args) { move(target, args, true); }
    public static void MoveFrom(GameObject target, Hashtable args) { }
    public static void ScaleFrom(GameObject target, Hashtable args) { }
    public static void FadeFrom(GameObject target, Hashtable args) { }

    private static void move(GameObject target, Hashtable args, bool by) {
        Vector3 position = target.transform.localPosition;
        Func<string, float, float> axis = (key, now) =>
            args.ContainsKey(key) ? Convert.ToSingle(args[key]) + (by ? now : 0) : now;
        target.transform.localPosition = new Vector3(axis("x", position.x), axis("y", position.y), position.z);
    }
}
