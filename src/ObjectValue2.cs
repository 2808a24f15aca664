/*
 * Holds a boxed value-type instance, or null, as a value of kind 25, and can take its contents
 * from other values. Assigning from another kind-25 value can copy the source's instance fields
 * into the existing box, which keeps the box itself. This happens when both hold the same type
 * that is neither primitive nor an enum; otherwise the held reference is replaced.
 */
using System;
using System.Reflection;

internal sealed class ObjectValue2 : ValueBase
{
    private object objectValue;

    public ObjectValue2(object a)
        : base(25)
    {
        // Reference-type instances are rejected with ArgumentException, and the setter applies the
        // same rule.
        if (a is not null and not ValueType)
        {
            throw new ArgumentException();
        }

        objectValue = a;
    }

    public object Value()
    {
        return objectValue;
    }

    public void Value(object a)
    {
        if (a is not null and not ValueType)
        {
            throw new ArgumentException();
        }

        objectValue = a;
    }

    public override object BoxedValue
    {
        get
        {
            return Value();
        }
        set
        {
            Value(value);
        }
    }

    private static bool CanCopyFields(Type a)
    {
        // Two generic type names in one namespace are excluded from field-by-field copying, so
        // they are assigned by reference instead.
        if (a.IsGenericType && a.Namespace == CallerCheck.GetString(1061126586))
        {
            string name = a.Name;
            if (name == CallerCheck.GetString(1061126573) || name == CallerCheck.GetString(1061126608))
            {
                return false;
            }
        }

        return true;
    }

    public override ValueBase AssignFrom(ValueBase a)
    {
        SetFlags(a.GetFlags());
        switch (a.GetKind())
        {
            case 7:
                // Takes the payload of a kind-7 value, which must meet the same value-type rule.
                Value(((ObjectValue)a).Payload);
                break;
            case 25:
                object obj4 = ((ObjectValue2)a).Value();
                object obj5 = Value();
                if (obj5 != null && obj4 != null)
                {
                    Type type = obj5.GetType();
                    if (!type.IsPrimitive && !type.IsEnum && type == obj4.GetType() && CanCopyFields(type))
                    {
                        // Public and non-public instance fields are copied, so the whole state of
                        // the box matches the source afterwards.
                        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        foreach (FieldInfo fieldInfo in fields)
                        {
                            fieldInfo.SetValue(obj5, fieldInfo.GetValue(obj4));
                        }

                        break;
                    }
                }

                Value(obj4);
                break;
            default:
                // Any other kind supplies its boxed value, which throws here if it is a reference
                // type.
                Value(a.BoxedValue);
                break;
        }

        return this;
    }

    public override ValueBase Clone()
    {
        ObjectValue2 a = new ObjectValue2(objectValue);
        // The copy carries the flags as well as the held value.
        a.SetFlags(GetFlags());
        return a;
    }
}
