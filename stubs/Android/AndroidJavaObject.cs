// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass (UnityEngine): a handle on a Java object or class of the phone.
// The Java side is not here: each Java class the game names has a small C# stand-in under stubs/Android/ (marked with
// [JavaClass("java.class.Name")]); calls go to its public methods of the same name (static for CallStatic), with the
// arguments converted as the JNI would (numbers widened, null for objects), and a returned stand-in object comes back
// wrapped in an AndroidJavaObject. An unknown class, method or field throws, naming it.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Type _class;
        private readonly object _object;
        private bool _disposed;

        public AndroidJavaObject(string className, params object[] args)
        {
            _class = JavaClasses.Find(className);
            _object = JavaClasses.Construct(_class, args ?? new object[] { null });
        }

        // A handle on a class (AndroidJavaClass) or on a stand-in object a call returned.
        internal AndroidJavaObject(Type javaClass, object javaObject)
        {
            _class = javaClass;
            _object = javaObject;
        }

        /// <summary>The C# stand-in behind this handle (null for a class).</summary>
        internal object StandIn
        {
            get { return _object; }
        }

        public void Call(string methodName, params object[] args)
        {
            JavaClasses.Invoke(_class, Instance(methodName), methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return JavaClasses.Result<T>(JavaClasses.Invoke(_class, Instance(methodName), methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Alive();
            JavaClasses.Invoke(_class, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Alive();
            return JavaClasses.Result<T>(JavaClasses.Invoke(_class, null, methodName, args));
        }

        public void Set<T>(string fieldName, T val)
        {
            JavaClasses.SetField(_class, Instance(fieldName), fieldName, val);
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void Alive()
        {
            if (_disposed)
                throw new ObjectDisposedException("AndroidJavaObject " + JavaClasses.NameOf(_class));
        }

        private object Instance(string member)
        {
            Alive();
            if (_object == null)
                throw new InvalidOperationException("'" + member + "' needs an object, but this is the class " + JavaClasses.NameOf(_class));
            return _object;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(JavaClasses.Find(className), null)
        {
        }
    }
}
