using System;

namespace Sage.Data.CRE.Transactional
{
    /// <summary>
    /// list of valid states for a connection object
    /// </summary>
    public enum ConnectState
    {
        Open = 0,
        Opened = Open,
        Closed = 1
    }

    /// <summary>
    /// cursor open flags
    /// </summary>
    [Flags()]
    public enum CursorMode
    {
        ReadOnly = 0,
        ReadWrite = 1,
        DenyNone = 0x0000,
        DenyWrite = 0x0002,
        DenyAll = 0x0004,
        Read = ReadOnly,
        Update = ReadWrite,
        Normal = DenyNone,
        Unlocked = DenyNone,
        Optimistic = DenyNone,
        ServerSide = DenyNone
    }

    /// <summary>
    /// list of valid states for a cursor object
    /// </summary>
    public enum CursorState
    {
        Open = 0,
        Opened = Open,
        Normal = Open,
        Virtual = Open,
        Broken = 1,
        Closed = 2
    }
    /// <summary>
    /// Valid attachment types
    /// </summary>
    public enum AttachmentType
    {
        Notes = 0,
        Links = 1
    }
}
