// Stand-in for EasyTouch (HedgehogTeam): the typed touch commands become gestures. EasyTouch.current is the
// gesture of the current frame (type None when no finger is down). A touch picks the active object with a
// Collider2D under the finger (the one nearest the camera), and an object the finger comes onto gets the
// message On_TouchStart(Gesture), as the dots' touch component does in the game.
using System;
using UnityEngine;
using UnityPlayer;

namespace HedgehogTeam.EasyTouch
{
    public class BaseFinger
    {
        public int fingerIndex = -1;
        public int touchCount;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float actionTime;
        public float deltaTime;
        public GameObject pickedObject;
        public bool isOverGui;
    }

    public class Gesture : BaseFinger
    {
        public EasyTouch.EvtType type = EasyTouch.EvtType.None;
        public EasyTouch.SwipeDirection swipe = EasyTouch.SwipeDirection.None;
        public float swipeLength;
        public Vector2 swipeVector;

        public GameObject GetCurrentPickedObject(bool isTwoFinger = false) { return EasyTouch.pick(position); }
    }

    public class EasyTouch
    {
        public enum EvtType { None, On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap, On_Swipe, On_SwipeEnd }
        public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight }

        const float SwipeThreshold = 10f;

        static Gesture currentGesture = new Gesture();
        static bool wasDown;
        static bool moved;
        static bool upPending;
        static Vector2 startPos;
        static Vector2 lastPos;
        static float startTime;
        static GameObject startPicked;
        static GameObject underFinger;

        public static Gesture current { get { return currentGesture; } }

        /// <summary>The finger's state for the coming frame: down at a screen point, or up.</summary>
        internal static void feed(bool down, Vector2 pos)
        {
            Gesture g = new Gesture { fingerIndex = 0, touchCount = 1, position = pos, deltaTime = Player.FrameTime };
            if (down && !wasDown)
            {
                wasDown = true;
                moved = false;
                startPos = lastPos = pos;
                startTime = Time.time;
                startPicked = pick(pos);
                underFinger = null;
                g.type = EvtType.On_TouchStart;
            }
            else if (down)
            {
                g.deltaPosition = new Vector2(pos.x - lastPos.x, pos.y - lastPos.y);
                if (distance(pos, startPos) > SwipeThreshold) moved = true;
                g.type = g.deltaPosition.x != 0 || g.deltaPosition.y != 0 ? EvtType.On_Swipe : EvtType.On_TouchDown;
                lastPos = pos;
            }
            else if (wasDown)
            {
                wasDown = false;
                upPending = true;
                g.position = lastPos;
                g.type = moved ? EvtType.On_SwipeEnd : EvtType.On_SimpleTap;
                g.swipeVector = new Vector2(lastPos.x - startPos.x, lastPos.y - startPos.y);
                g.swipeLength = distance(lastPos, startPos);
                g.swipe = moved ? direction(g.swipeVector) : SwipeDirection.None;
            }
            else if (upPending)
            {
                upPending = false;
                g.position = lastPos;
                g.type = EvtType.On_TouchUp;
            }
            else
            {
                g = new Gesture();
            }
            g.actionTime = g.type == EvtType.None ? 0 : Time.time - startTime;
            g.pickedObject = g.type == EvtType.None ? null : startPicked;
            currentGesture = g;
            if (down)
            {
                GameObject now = pick(pos);
                if (now != null && now != underFinger) Player.sendMessage(now, "On_TouchStart", g);
                underFinger = now;
            }
        }

        static float distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }

        static SwipeDirection direction(Vector2 v)
        {
            double angle = Math.Atan2(v.y, v.x) * 180 / Math.PI;
            SwipeDirection[] byOctant = { SwipeDirection.Right, SwipeDirection.UpRight, SwipeDirection.Up, SwipeDirection.UpLeft, SwipeDirection.Left, SwipeDirection.DownLeft, SwipeDirection.Down, SwipeDirection.DownRight };
            int octant = (int)Math.Floor((angle + 22.5 + 360) / 45) % 8;
            return byOctant[octant];
        }

        /// <summary>The active object with a collider under a screen point, the nearest to the camera first.</summary>
        internal static GameObject pick(Vector2 screenPos)
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
            GameObject best = null;
            float bestZ = float.MaxValue;
            foreach (GameObject go in Player.allObjects())
            {
                if (!go.activeInHierarchy) continue;
                Collider2D col = go.GetComponent<Collider2D>();
                if (col == null || !col.enabled || !col.contains(world)) continue;
                float z = go.transform.position.z;
                if (z <= bestZ)
                {
                    best = go;
                    bestZ = z;
                }
            }
            return best;
        }

        internal static void reset()
        {
            currentGesture = new Gesture();
            wasDown = moved = upPending = false;
            startPicked = underFinger = null;
        }
    }
}
