// Stand-in for UnityEngine.AndroidJavaProxy: a C# object implementing a Java interface. Java calls
// reach it through Invoke, which calls the C# method of the same name (of any access level).
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        /// <summary>
        /// The Java interface this proxy implements, e.g. "android.content.DialogInterface$OnClickListener".
        /// </summary>
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        /// <summary>
        /// Called when Java calls an interface method: runs the method with that name and argument
        /// count, and returns its result.
        /// </summary>
        public virtual object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name == methodName && method.GetParameters().Length == args.Length)
                {
                    return method.Invoke(this, args);
                }
            }
            Debug.LogError(string.Format("No such proxy method: {0}.{1} ({2} arguments)", GetType().Name, methodName, args.Length));
            return null;
        }
    }
}
