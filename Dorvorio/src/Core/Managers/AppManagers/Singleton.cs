namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Base of the plain (non-MonoBehaviour) managers: the one instance is built by the first read
    /// of Instance, with the type's public parameterless constructor.
    /// </summary>
    public abstract class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance => _instance ??= new T();
    }
}
