// Stand-in for the native Android layer's JNI bridge (Unity's AndroidJavaObject/AndroidJavaClass): there is no Java VM;
// calls answer default values, except objects (a new bridge object) and Settings.Secure's android_id (the install id).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public string ClassName { get; }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        private T Answer<T>(string member, object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(ClassName + "." + member);
            }

            if (typeof(T) == typeof(string) && ClassName == "android.provider.Settings$Secure" && member == "getString"
                && args != null && args.Length > 0 && (args[args.Length - 1] as string) == "android_id")
            {
                return (T)(object)AndroidHelper.Instance.getDeviceId();
            }

            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
