// Stand-in for the Unity engine, written from what SynoVio calls; a real game uses Unity itself.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        internal static void Advance(float deltaTime)
        {
            time += deltaTime;
        }
    }

    // The host's part of the frame loop, which Unity runs by itself.
    public static class EngineLoop
    {
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (GameObject obj in GameObject.live.ToArray())
                foreach (Component component in obj.components.ToArray())
                {
                    System.Reflection.MethodInfo update = GameObject.FindMessage(component.GetType(), "Update");
                    // Update runs on every MonoBehaviour of every live object that defines it;
                    // Unity skips disabled behaviours and inactive objects.
                    if (component is MonoBehaviour && update != null)
                        update.Invoke(component, null);
                }
            Coroutine.ResumeWaiting();
            Object.DestroyDoomed();
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            if (length > 1e-5f)
                this = new Vector3(x / length, y / length, z / length);
            else
                this = new Vector3();
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // The rotation that turns the z axis to forward, with the y axis leaning to upwards.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives zero r and u and a trace of 0, so the last branch runs with t =
            // 2 and returns (0, 0, 1, 0); Unity logs a message and returns the identity instead.
            Vector3 f = forward;
            f.Normalize();
            Vector3 r = Vector3.Cross(upwards, f);
            r.Normalize();
            Vector3 u = Vector3.Cross(f, r);
            // The rotation matrix has the columns r, u and f.
            float trace = r.x + u.y + f.z;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
        }

        public void SetLookRotation(Vector3 view, Vector3 up)
        {
            this = LookRotation(view, up);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            double wa = 1 - t, wb = t;
            if (dot < 0.9995f)
            {
                double angle = Math.Acos(dot);
                wa = Math.Sin((1 - t) * angle) / Math.Sin(angle);
                wb = Math.Sin(t * angle) / Math.Sin(angle);
            }
            return new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y),
                                  (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
        }
    }
}
