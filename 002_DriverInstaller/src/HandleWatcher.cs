using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Watches a native handle and notifies registered listeners when it changes
/// </summary>
public sealed class HandleWatcher : NativeHandle
{
    # region Private Fields

    /// <summary>
    /// Name of the corresponding handle
    /// </summary>
    private string m_strName;

    /// <summary>
    /// Native handle that is listened on
    /// </summary>
    private IntPtr m_pFeature;

    /// <summary>
    /// List of registered listeners
    /// </summary>
    private IList<EventHandler<EventArgs> > m_collHandlerList;

    # endregion      


    # region Construction

    /// <summary>
    /// Create a new instance by name
    /// </summary>
    /// <param name="p_strName">Name of the corresponding handle</param>
    /// <param name="p_eAccessFlags">Desired access flags</param>
    public HandleWatcher( string p_strName, AccessFlags p_eAccessFlags )
        : this( p_strName, ResolveHandles( p_strName, p_eAccessFlags ), true )
    {
    }

    /// <summary>
    /// Create a new instance from existing handles
    /// </summary>
    /// <param name="p_strName">Name of the corresponding handle</param>
    /// <param name="p_features">Native handles</param>
    /// <param name="p_bOwner"></param>
    private HandleWatcher( string p_strName, IntPtr[] p_features, bool p_bOwner )
        : base( p_features[ 0 ], p_bOwner )
    {
        // The private constructor expects a two-element array: index 0 is the handle passed to the
        // base, index 1 is the feature handle that is listened on.
        m_strName = p_strName;
        // May be IntPtr.Zero (FromHandle passes that), in which case Subscribe never starts a
        // listener thread until Reattach supplies a feature.
        m_pFeature = p_features[ 1 ];
        m_collHandlerList = new List<EventHandler<EventArgs> >();
    }

    /// <summary>
    /// Create a new instance from a handle
    /// </summary>
    /// <param name="p_pHandle">Native handle</param>
    /// <param name="p_bOwner"></param>
    /// <returns>A completed instance</returns>
    public static HandleWatcher FromHandle( IntPtr p_pHandle, bool p_bOwner )
    {
        // The name is the numeric handle value as text, since no real name is known for a raw
        // handle.
        string strName = p_pHandle.ToString();
        IntPtr[] aFeatures = new IntPtr[ 2 ];
        aFeatures[ 0 ] = p_pHandle;
        // A zero feature means no listener thread starts on Subscribe; Reattach can supply one
        // later.
        aFeatures[ 1 ] = IntPtr.Zero;
        return new HandleWatcher( strName, aFeatures, p_bOwner );
    }
    
    #endregion


    #region Public Methods

    /// <summary>
    /// Get the name of the handle
    /// </summary>
    /// <returns>Name of the handle</returns>
    public string GetHandleName()
    {
        return m_strName;
    }

    /// <summary>
    /// Register a callback listener
    /// </summary>
    /// <param name="p_eventHandler">Listener to register</param>
    public void Subscribe( EventHandler<EventArgs> p_eventHandler )
    {
        // The list is locked, since the listen thread reads it while callbacks fire.
        lock ( m_collHandlerList )
        {
            // Duplicates are allowed; the same handler added twice is called twice per notification.
            m_collHandlerList.Add( p_eventHandler );
            // Only the first subscriber starts a thread, so at most one listen thread is started by
            // Subscribe; later subscribers share its single notification.
            if ( m_pFeature != System.IntPtr.Zero && m_collHandlerList.Count == 1 )
            {
                new Thread( ListenProcedure ).Start();
            }
        }
    }

    /// <summary>
    /// Unregister a callback listener
    /// </summary>
    /// <param name="p_eventHandler">Listener to unregister</param>
    public void Unsubscribe( EventHandler<EventArgs> p_eventHandler )
    {
        // Removing a handler that was never added does nothing; the running listen thread is not
        // stopped even when the list becomes empty.
        lock ( m_collHandlerList )
        {
            m_collHandlerList.Remove( p_eventHandler );
        }
    }

    /// <summary>
    /// Fires callback
    /// </summary>
    private void FireCallback()
    {
        EventArgs eventArgs = new EventArgs();
        // A copy is taken under the lock, so Subscribe and Unsubscribe may run while it is called.
        List<EventHandler<EventArgs> > handlers;
        lock ( m_collHandlerList )
        {
            handlers = new List<EventHandler<EventArgs> >( m_collHandlerList );
        }
        // Runs on the listen thread, so handlers are called off the UI thread and must marshal any
        // control access themselves.
        foreach ( EventHandler<EventArgs> handler in handlers )
        {
            handler( this, eventArgs );
        }
    }

    /// <summary>
    /// Method that is executed in a thread which waits for a change notification
    /// </summary>
    private void ListenProcedure()
    {
        // A timeout of -1 blocks until a change arrives; each thread waits for one notification
        // only, so a new thread is needed for the next one.
        int status = NativeApi.vmb_feature_invalidation_listen( m_pFeature, -1 );

        if ( status == 0 )
        {
            FireCallback();
        }
        else
        {
            // Written to the trace: thrown here, on the listen thread, where no caller can catch
            // it, the failure would end the process.
            Trace.WriteLine( ComExceptionFactory.GetError( unchecked( (uint)status ) ).Message );
        }
    }

    /// <summary>
    /// Attaches the native handle again with the given access flags
    /// </summary>
    /// <param name="p_eAccessFlags">Desired access flags</param>
    public void Reattach( AccessFlags p_eAccessFlags )
    {
        IntPtr local_pFeature;

        // The existing handle is cast to int, so it must fit in 32 bits.
        uint status = NativeApi.vmb_feature_object_register( (int)GetHandle(), (int)p_eAccessFlags, out local_pFeature );
        if ( status != 0u )
        {
            throw ComExceptionFactory.GetError( status );
        }

        // The new feature replaces the old one only after the status check, so a failed register
        // leaves the previous feature in place.
        m_pFeature = local_pFeature;

        // we already have listeners registered
        if ( m_pFeature != System.IntPtr.Zero && m_collHandlerList.Count >= 1 )
        {
            // Restarts listening for existing subscribers, because Subscribe only starts a thread
            // for the first listener.
            new Thread( ListenProcedure ).Start();
        }
    }

    /// <summary>
    /// Enable callbacks
    /// </summary>
    public void Enable()
    {
        SetCallbacksStatus( true );
    }

    /// <summary>
    /// Disable callbacks
    /// </summary>
    public void Disable()
    {
        SetCallbacksStatus( false );
    }

    # endregion


    #region Private Methods

    /// <summary>
    /// Get the native handles by name
    /// </summary>
    /// <param name="p_strName">Handle name</param>
    /// <param name="p_accessFlags">Requested access flags</param>
    /// <returns>Native handles</returns>
    private static IntPtr[] ResolveHandles( string p_strName, AccessFlags p_accessFlags )
    {
        int local_pHandle;
        IntPtr local_pFeature;

        // Any nonzero status is treated as failure and thrown before the array is built.
        uint local_VmbStatus = NativeApi.vmb_feature_handle_by_name( p_strName, (int)p_accessFlags, out local_pHandle, out local_pFeature );
        if ( local_VmbStatus != 0u )
        {
            throw ComExceptionFactory.GetError( local_VmbStatus );
        }

        IntPtr[] local_aFeatures = new IntPtr[ 2 ];
        // Same layout as the private constructor expects: handle first, feature second.
        local_aFeatures[ 0 ] = (IntPtr)local_pHandle;
        local_aFeatures[ 1 ] = local_pFeature;
        return local_aFeatures;
    }

    /// <summary>
    /// Set callbacks status
    /// </summary>
    /// <param name="p_bEnable">Enable or disable callbacks</param>
    private void SetCallbacksStatus( bool p_bEnable )
    {
        // The flag is passed as 1 or 0; the call takes no handle, so it is not tied to this
        // instance's feature.
        uint lStatus = NativeApi.vmb_feature_invalidation_listener( Convert.ToInt32( p_bEnable ) );

        if ( lStatus != 0u )
        {
            throw ComExceptionFactory.GetError( lStatus );
        }
    }
    #endregion
}
