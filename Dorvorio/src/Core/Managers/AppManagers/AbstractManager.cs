/*
 * Lazily resolves one manager component per type for subclasses: a cached reference is reused,
 * otherwise one is searched for in the loaded scene, and in play mode a new one is created as a
 * child of the "Managers" object and initialised through Init.
 */
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    public abstract class AbstractManager : MonoBehaviour
    {
        protected abstract void Init();
        
        protected static T GetInstance<T>(ref T instance)where T : AbstractManager
        {
            // Unity's bool conversion is false for destroyed objects, so a stale cached reference
            // falls through to a fresh lookup.
            if (instance)
            {
                return instance;
            }
            
            instance = FindObjectOfType<T>();

            if (instance)
            {
                return instance;
            }
            
            if (Application.isPlaying)
            {
                var managersGo = GameObject.Find("Managers");
                if (managersGo != null)
                {
                    var managers = managersGo.transform;
                    var managerName = typeof(T).ToString().Split('.').LastOrDefault();
                    var managerChildGameObject = managers.AddChildObject(managerName);
                    instance = managerChildGameObject.AddComponent<T>();
                    instance.Init();
                }
            }
            
            // Outside play mode, or with no "Managers" object, this returns the failed scene
            // search, so there is no instance.
            return instance;
        }
    }
}
