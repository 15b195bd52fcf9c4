// Stand-in for the phone's Java class loader and JNI calls (Unity's AndroidJNI): finds the C# stand-in of a Java class by name and calls its members by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>Marks a C# class as the stand-in of the named Java class.</summary>
[AttributeUsage(AttributeTargets.Class)]
internal sealed class JavaClassAttribute : Attribute
{
    public JavaClassAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
}

internal static class JavaClasses
{
    private static Dictionary<string, Type> _classes;

    public static Type Find(string className)
    {
        if (_classes == null)
        {
            var found = new Dictionary<string, Type>();
            foreach (Type t in typeof(JavaClasses).Assembly.GetTypes())
            {
                var attr = t.GetCustomAttribute<JavaClassAttribute>();
                if (attr != null)
                    found.Add(attr.Name, t);
            }
            _classes = found;
        }
        Type type;
        if (className == null || !_classes.TryGetValue(className, out type))
            throw new TypeLoadException("java.lang.ClassNotFoundException: " + className + " (no stand-in for this Java class in stubs/Android)");
        return type;
    }

    public static string NameOf(Type type)
    {
        var attr = type.GetCustomAttribute<JavaClassAttribute>();
        return attr != null ? attr.Name : type.Name;
    }

    public static object Construct(Type type, object[] args)
    {
        foreach (ConstructorInfo ctor in type.GetConstructors())
        {
            object[] converted;
            if (Fits(ctor.GetParameters(), args, out converted))
                return ctor.Invoke(converted);
        }
        // When no constructor fits, this stub throws MissingMethodException, where on a phone
        // Unity raises an AndroidJavaException for the NoSuchMethodError; the method lookup in
        // Invoke below does the same.
        throw new MissingMethodException("java.lang.NoSuchMethodError: " + NameOf(type) + ".<init>" + Signature(args));
    }

    public static object Invoke(Type type, object target, string methodName, object[] args)
    {
        if (args == null)
            args = new object[] { null };
        BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
        foreach (MethodInfo method in type.GetMethods(flags))
        {
            if (method.Name != methodName)
                continue;
            object[] converted;
            if (!Fits(method.GetParameters(), args, out converted))
                continue;
            try
            {
                return method.Invoke(target, converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }
        throw new MissingMethodException("java.lang.NoSuchMethodError: " + (target == null ? "static " : "") + NameOf(type) + "." + methodName + Signature(args));
    }

    public static void SetField(Type type, object target, string fieldName, object value)
    {
        FieldInfo field = Field(type, target, fieldName);
        object converted;
        if (!Convert(value, field.FieldType, out converted))
            throw new ArgumentException("java field " + NameOf(type) + "." + fieldName + " cannot take " + (value == null ? "null" : value.GetType().Name));
        field.SetValue(target, converted);
    }

    /// <summary>A Java result as the C# type the caller asked for.</summary>
    public static T Result<T>(object value)
    {
        if (value == null)
            return default(T);
        if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) && !(value is AndroidJavaObject))
            return (T)(object)new AndroidJavaObject(value.GetType(), value);
        if (value is T)
            return (T)value;
        return (T)System.Convert.ChangeType(value, typeof(T));
    }

    private static FieldInfo Field(Type type, object target, string fieldName)
    {
        FieldInfo field = type.GetField(fieldName, BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance));
        if (field == null)
            throw new MissingFieldException("java.lang.NoSuchFieldError: " + NameOf(type) + "." + fieldName);
        return field;
    }

    private static bool Fits(ParameterInfo[] parameters, object[] args, out object[] converted)
    {
        converted = null;
        if (parameters.Length != args.Length)
            return false;
        var result = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            if (!Convert(args[i], parameters[i].ParameterType, out result[i]))
                return false;
        }
        converted = result;
        return true;
    }

    // The conversions the JNI makes: objects pass as they are (null for any object), numbers to a wider or equal Java type,
    // a handle on a Java object to the object.
    private static bool Convert(object value, Type to, out object converted)
    {
        converted = value;
        if (value == null)
            return !to.IsValueType;
        if (value is AndroidJavaObject handle)
            value = handle.StandIn;
        if (to.IsInstanceOfType(value))
        {
            converted = value;
            return true;
        }
        if (to.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive && value.GetType() != typeof(bool) && to != typeof(bool))
        {
            try
            {
                converted = System.Convert.ChangeType(value, to);
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
        return false;
    }

    private static string Signature(object[] args)
    {
        var sb = new StringBuilder("(");
        for (int i = 0; args != null && i < args.Length; i++)
        {
            if (i > 0)
                sb.Append(", ");
            sb.Append(args[i] == null ? "null" : args[i].GetType().Name);
        }
        return sb.Append(")").ToString();
    }
}

/// <summary>Base of the Java stand-ins that answer the game through Unity's UnitySendMessage.</summary>
public abstract class JavaUnityBridgeObject
{
    /// <summary>The GameObject the answers go to (the game sets it with Set("gameObjectName", ...)).</summary>
    public string gameObjectName;

    /// <summary>UnitySendMessage(gameObjectName, method, message): GameObject.SendMessage on the next frame.</summary>
    protected void UnitySendMessage(string method, string message)
    {
        // An unset or empty name drops the message without a word, where UnitySendMessage on a
        // phone looks the name up and logs that no such object was found.
        if (string.IsNullOrEmpty(gameObjectName))
            return;
        Engine.SendMessageLater(gameObjectName, method, message ?? "");
    }
}
