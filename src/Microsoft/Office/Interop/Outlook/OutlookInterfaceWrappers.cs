/*
 * Declares local copies of Outlook interop types: event delegates, enums and interfaces, each with
 * only the members used. TypeIdentifier lets the runtime treat each copy as the same type as
 * Outlook's own, matched by GUID or by type-library scope plus full type name. DispId numbers pick
 * which member a dispatch call reaches, and MethodImpl InternalCall marks members that have no
 * managed body and are served by the COM object. Because of this, names, GUIDs and DispIds must
 * stay exactly as written.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// The scope GUID and full name are the equivalence key, so both strings must match Outlook's
    /// type exactly. The changed property's name arrives as a BSTR and is marshaled to a string.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemEvents_10_PropertyChangeEventHandler")]
    public delegate void ItemEvents_10_PropertyChangeEventHandler([In, MarshalAs(UnmanagedType.BStr)] string Name);

    /// <summary>
    /// Cancel is passed by reference in and out, so a handler that sets it to true sends that value
    /// back to Outlook.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemEvents_10_WriteEventHandler")]
    public delegate void ItemEvents_10_WriteEventHandler([In][Out] ref bool Cancel);

    /// <summary>
    /// The changed item arrives as a plain IDispatch object, so handlers must cast it to a specific
    /// item interface such as MailItem.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemsEvents_ItemChangeEventHandler")]
    public delegate void ItemsEvents_ItemChangeEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object Item);

    /// <summary>
    /// Only the entry id and the item collection are exposed. EntryID uses the same DispId, 61470,
    /// as MailItem.EntryID.
    /// </summary>
    [ComImport, Guid("00063006-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MAPIFolder
    {
        [DispId(61470)]
        string EntryID{[MethodImpl(MethodImplOptions.InternalCall), DispId(61470)][return: MarshalAs(UnmanagedType.BStr)]get;}

        [DispId(12544)]
        Items Items{[MethodImpl(MethodImplOptions.InternalCall), DispId(12544)][return: MarshalAs(UnmanagedType.Interface)]get;}
    }

    /// <summary>
    /// The moved item arrives as IDispatch and the target as a MAPIFolder. Cancel is by reference,
    /// so setting it to true is sent back to Outlook.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.MAPIFolderEvents_12_BeforeItemMoveEventHandler")]
    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object Item, [In, MarshalAs(UnmanagedType.Interface)] MAPIFolder MoveTo, [In][Out] ref bool Cancel);

    /// <summary>
    /// Values are powers of two, so days combine with bitwise OR, e.g. Monday, Wednesday and Friday
    /// give 2+8+32 = 42. There is no Flags attribute, so ToString on a combined value prints the
    /// number, not the day names.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDaysOfWeek")]
    public enum OlDaysOfWeek
    {
        olSunday = 1,
        olMonday = 2,
        olTuesday = 4,
        olWednesday = 8,
        olThursday = 16,
        olFriday = 32,
        olSaturday = 64
    }

    /// <summary>
    /// The numbers have gaps (1, 2, 7, 8 and others are absent). They must equal Outlook's own
    /// values, e.g. Inbox 6 and Calendar 9, for a folder lookup to return the intended folder.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16,
        olPublicFoldersAllPublicFolders = 18,
        olFolderConflicts = 19,
        olFolderSyncIssues = 20,
        olFolderLocalFailures = 21,
        olFolderServerFailures = 22,
        olFolderJunk = 23,
        olFolderRssFeeds = 25,
        olFolderToDo = 28,
        olFolderManagedEmail = 29,
        olFolderSuggestedContacts = 30
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlRecurrenceState")]
    public enum OlRecurrenceState
    {
        olApptNotRecurring,
        olApptMaster,
        olApptOccurrence,
        olApptException
    }

    /// <summary>
    /// Values run 0 to 3, then jump to 5, so olRecursYearNth is 6. Casting 4 gives a value with no
    /// name here.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlRecurrenceType")]
    public enum OlRecurrenceType
    {
        olRecursDaily,
        olRecursWeekly,
        olRecursMonthly,
        olRecursMonthNth,
        olRecursYearly = 5,
        olRecursYearNth
    }

    /// <summary>
    /// Numbered 0 to 3 in declared order, so olPrivate is 2.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlSensitivity")]
    public enum OlSensitivity
    {
        olNormal,
        olPersonal,
        olPrivate,
        olConfidential
    }

    /// <summary>
    /// Type is a plain int carrying OlMailRecipientType values, so comparisons need a cast, e.g.
    /// (int)OlMailRecipientType.olCC == 2.
    /// </summary>
    [ComImport, Guid("00063045-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Recipient
    {
        [DispId(12289)]
        string Name{[MethodImpl(MethodImplOptions.InternalCall), DispId(12289)][return: MarshalAs(UnmanagedType.BStr)]get;}

        [DispId(3093)]
        int Type{[MethodImpl(MethodImplOptions.InternalCall), DispId(3093)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(3093)][param: In]set;}

        /// <summary>
        /// Gives a recipient's schema properties by name through PropertyAccessor.GetProperty.
        /// </summary>
        [DispId(64253)]
        PropertyAccessor PropertyAccessor{[MethodImpl(MethodImplOptions.InternalCall), DispId(64253)][return: MarshalAs(UnmanagedType.Interface)]get;}
    }

    /// <summary>
    /// DayOfWeekMask uses the flag-style OlDaysOfWeek, so a weekly pattern on several days holds
    /// their summed bits. Most members have both a getter and a setter.
    /// </summary>
    [ComImport, Guid("00063044-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface RecurrencePattern
    {
        [DispId(4096)]
        int DayOfMonth{[MethodImpl(MethodImplOptions.InternalCall), DispId(4096)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4096)][param: In]set;}

        [DispId(4097)]
        OlDaysOfWeek DayOfWeekMask{[MethodImpl(MethodImplOptions.InternalCall), DispId(4097)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4097)][param: In]set;}

        [DispId(4109)]
        int Duration{[MethodImpl(MethodImplOptions.InternalCall), DispId(4109)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4109)][param: In]set;}

        [DispId(4108)]
        DateTime EndTime{[MethodImpl(MethodImplOptions.InternalCall), DispId(4108)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4108)][param: In]set;}

        [DispId(4100)]
        int Interval{[MethodImpl(MethodImplOptions.InternalCall), DispId(4100)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4100)][param: In]set;}

        [DispId(4102)]
        int MonthOfYear{[MethodImpl(MethodImplOptions.InternalCall), DispId(4102)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4102)][param: In]set;}

        [DispId(4107)]
        bool NoEndDate{[MethodImpl(MethodImplOptions.InternalCall), DispId(4107)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4107)][param: In]set;}

        [DispId(4098)]
        DateTime PatternEndDate{[MethodImpl(MethodImplOptions.InternalCall), DispId(4098)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4098)][param: In]set;}

        [DispId(4104)]
        DateTime PatternStartDate{[MethodImpl(MethodImplOptions.InternalCall), DispId(4104)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4104)][param: In]set;}

        [DispId(4103)]
        OlRecurrenceType RecurrenceType{[MethodImpl(MethodImplOptions.InternalCall), DispId(4103)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4103)][param: In]set;}

        [DispId(4105)]
        DateTime StartTime{[MethodImpl(MethodImplOptions.InternalCall), DispId(4105)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(4105)][param: In]set;}
    }

    /// <summary>
    /// Only the members used are declared: the owning application, the session, the version string,
    /// the active inspector and the inspector collection.
    /// </summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Application
    {
        [DispId(61440)]
        Application Application{[MethodImpl(MethodImplOptions.InternalCall), DispId(61440)][return: MarshalAs(UnmanagedType.Interface)]get;}
        
        [DispId(61451)]
        NameSpace Session{[MethodImpl(MethodImplOptions.InternalCall), DispId(61451)][return: MarshalAs(UnmanagedType.Interface)]get;}

        [DispId(278)]
        string Version{[MethodImpl(MethodImplOptions.InternalCall), DispId(278)][return: MarshalAs(UnmanagedType.BStr)]get;}

        [MethodImpl(MethodImplOptions.InternalCall), DispId(274)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Inspector ActiveInspector();

        [DispId(282)]
        Inspectors Inspectors{[MethodImpl(MethodImplOptions.InternalCall), DispId(282)][return: MarshalAs(UnmanagedType.Interface)]get;}
    }

    /// <summary>
    /// Inheriting IEnumerable lets foreach walk the collection. The indexer is DispId 0, the
    /// dispatch default member, and takes its index as a VARIANT, so a number or a string can be
    /// passed.
    /// </summary>
    [ComImport, Guid("00063041-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Items : IEnumerable
    {
        [DispId(80)]
        int Count{[MethodImpl(MethodImplOptions.InternalCall), DispId(80)]get;}
        
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index]{[MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)]get;}

        /// <summary>
        /// Read/write flag on this Items object that controls whether recurring appointments are
        /// returned as separate occurrences.
        /// </summary>
        [DispId(206)]
        bool IncludeRecurrences{[MethodImpl(MethodImplOptions.InternalCall), DispId(206)]get;[MethodImpl(MethodImplOptions.InternalCall), DispId(206)][param: In]set;}
        
        /// <summary>
        /// GetFirst and GetNext share a position held by this Items object, so GetFirst restarts
        /// the walk and each GetNext moves it one item on.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(86)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetFirst();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(87)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetNext();

        /// <summary>
        /// Returns a separate Items collection holding only the items that match the filter string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Items Restrict([In, MarshalAs(UnmanagedType.BStr)] string Filter);

        /// <summary>
        /// Descending is an optional VARIANT and may be left out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(97)]
        void Sort([In, MarshalAs(UnmanagedType.BStr)] string Property, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Descending);
    }

    /// <summary>
    /// Carries the same GUID as _Application and adds nothing, so it exposes exactly the members of
    /// _Application.
    /// </summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Application : _Application
    {
    }

    /// <summary>
    /// Declared with no members, so it can only be held and passed as an opaque reference.
    /// </summary>
    [ComImport, Guid("00063002-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface NameSpace
    {
    }

    [ComImport, Guid("00063005-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Inspector
    {
    }

    [ComImport, Guid("00063008-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Inspectors
    {
    }

    /// <summary>
    /// Carries the same GUID as _Items, and all its members come from _Items.
    /// </summary>
    [ComImport, Guid("00063041-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Items : _Items
    {
    }

    /// <summary>
    /// Only the conversation id and the entry id are exposed. ConversationID declares no DispId,
    /// unlike EntryID.
    /// </summary>
    [ComImport, Guid("00063034-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MailItem
    {
        string ConversationID{[MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get;}

        [DispId(61470)]
        string EntryID{[MethodImpl(MethodImplOptions.InternalCall), DispId(61470)][return: MarshalAs(UnmanagedType.BStr)]get;}
    }

    /// <summary>
    /// The schema name is passed as a BSTR. The result comes back as a VARIANT marshaled to object,
    /// so callers must cast it.
    /// </summary>
    [ComImport, Guid("0006302D-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface PropertyAccessor
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetProperty([In, MarshalAs(UnmanagedType.BStr)] string SchemaName);
    }

    /// <summary>
    /// Recipient.Type holds these values as an int.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlMailRecipientType")]
    public enum OlMailRecipientType
    {
        /// <summary>
        /// Values 1 to 3 equal those of EnumEmailRecipientType, so the two enums convert by number.
        /// </summary>
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3
    }

    /// <summary>
    /// Has no members of its own. foreach yields plain objects, which callers cast to Category.
    /// </summary>
    [ComImport, Guid("000630E4-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Categories : IEnumerable
    {
    }

    /// <summary>
    /// Exposes only each category's id and display name as strings.
    /// </summary>
    [ComImport, Guid("000630E3-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Category
    {
        string CategoryID{[MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get;}

        string Name{[MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get;}
    }
}
