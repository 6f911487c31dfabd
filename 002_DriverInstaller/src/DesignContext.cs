/*
 * A type descriptor context with nothing behind it: no instance, no property descriptor, no
 * services, and an empty container for each object. Change notifications are ignored, and
 * OnComponentChanging always allows the change.
 */
using System;
using System.ComponentModel;

/// <summary>
/// A type descriptor context that provides no services of its own.
/// </summary>
public sealed class DesignContext : ITypeDescriptorContext, IServiceProvider
{
    public static readonly DesignContext Empty;

    private Container m_container = new Container();

    public IContainer Container
    {
        get
        {
            return m_container;
        }
    }

    public object Instance
    {
        get
        {
            return null;
        }
    }

    public void OnComponentChanged()
    {
    }

    public bool OnComponentChanging()
    {
        return true;
    }

    public PropertyDescriptor PropertyDescriptor
    {
        get
        {
            return null;
        }
    }

    public object GetService(Type serviceType)
    {
        return null;
    }
}
