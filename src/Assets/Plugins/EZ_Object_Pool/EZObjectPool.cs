/*
 * Keeps reusable inactive clones of a template, and a static registry that finds shared pools by
 * name. It also holds the game clock: scripts write the frame's delta through UpdateDeltas and
 * read it through getters. Those getters return zero while paused or in a cutscene, and scale the
 * delta in slow motion. The pause, cutscene, enemy-pause and slow-motion flags are static, so they
 * outlast any one pool or scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EZObjectPools
{
    /*
     * The game's object pool and game clock.
     * A pool keeps inactive copies of a template; shared pools are found by name.
     * A pool is an object of the loaded scene and goes with it.
     */
    public class EZObjectPool : MonoBehaviour
    {
        /// <summary>
        /// The dictionary is static and outlives scenes. A pool destroyed with its scene compares
        /// equal to null under Unity's operator, so GetSharedPool returns null and a new pool can
        /// replace the entry.
        /// </summary>
        private static Dictionary<string, EZObjectPool> sharedPools = new Dictionary<string, EZObjectPool>();

        private static float deltaTime;
        private static bool paused;
        private static bool cutscene;
        private static bool enemyPaused;
        private static bool slowMo;
        private static float slowMoRatio = 1f;

        private GameObject template;
        private bool autoResize;
        private List<GameObject> objects = new List<GameObject>();

        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
        {
            if (shared)
            {
                EZObjectPool existing = GetSharedPool(name);
                if (existing != null)
                {
                    // An existing shared pool is returned as it is. This call's template, size and
                    // autoResize are ignored.
                    return existing;
                }
            }

            EZObjectPool pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool.template = template;
            pool.autoResize = autoResize;

            // Without immediate creation the pool starts empty and gets objects only through
            // autoResize.
            if (instantiateImmediate)
            {
                for (int i = 0; i < size; i++)
                {
                    pool.AddObject();
                }
            }

            if (shared)
            {
                // Any stale entry under the same name is overwritten.
                sharedPools[name] = pool;
            }
            return pool;
        }

        public static EZObjectPool GetSharedPool(string name)
        {
            EZObjectPool pool;
            if (name != null && sharedPools.TryGetValue(name, out pool) && pool != null)
            {
                return pool;
            }
            return null;
        }

        private GameObject AddObject()
        {
            GameObject obj = Instantiate(template);
            // Copying the template's name drops Unity's "(Clone)" suffix, so name checks on pooled
            // objects match the template.
            obj.name = template.name;
            // A deactivated copy counts as free for TryGetNextObject.
            obj.SetActive(false);
            objects.Add(obj);
            return obj;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot)
        {
            GameObject obj;
            return TryGetNextObject(pos, rot, out obj);
        }

        // Places the next inactive copy, then activates it: OnEnable code reads its position.
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            // Destroyed copies are dropped first, so the search below never touches them.
            objects.RemoveAll(o => o == null);
            // Takes the first inactive copy in creation order.
            obj = objects.Find(o => !o.activeSelf);
            if (obj == null && autoResize && template != null)
            {
                obj = AddObject();
            }
            if (obj == null)
            {
                return false;
            }
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }

        // Nothing assigns pool tags, so a pool tag is a GameObject tag compared without case, over active objects.
        public static List<GameObject> GetObjsByPoolTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (Transform root in FindObjectsOfType<Transform>())
            {
                // Only objects active in the hierarchy count, and the tag match ignores case.
                // "enemy" finds "Enemy".
                if (root.gameObject.activeInHierarchy && string.Equals(root.tag, tag, System.StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(root.gameObject);
                }
            }
            return found;
        }

        public static int GetNumByPoolTag(string tag)
        {
            return GetObjsByPoolTag(tag).Count;
        }

        // The game clock: set (never added) by many scripts each frame.
        public static void UpdateDeltas(float dt)
        {
            deltaTime = dt;
        }

        public static float getObjDelta()
        {
            // Paused or cutscene time stops objects completely. In slow motion, a dt of 0.016 with
            // ratio 0.5 gives 0.008.
            if (paused || cutscene)
            {
                return 0f;
            }
            return slowMo ? deltaTime * slowMoRatio : deltaTime;
        }

        public static float getMaddiDelta()
        {
            // Maddi runs on the same clock as other objects.
            return getObjDelta();
        }

        public static float getCutsceneDelta()
        {
            // Cutscene time stops only on pause and ignores slow motion.
            return paused ? 0f : deltaTime;
        }

        public static void setPaused(bool tf) { paused = tf; }
        public static bool isPaused() { return paused; }
        public static void setCutscene(bool tf) { cutscene = tf; }
        public static bool isCutscene() { return cutscene; }
        public static void setEnemyPaused(bool tf) { enemyPaused = tf; }
        public static bool isEnemyPaused() { return enemyPaused; }
        public static void setSlowMo(bool tf) { slowMo = tf; }
        public static void setSlowMoRatio(float ratio) { slowMoRatio = ratio; }
    }
}
