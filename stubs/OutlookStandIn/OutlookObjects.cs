// Stand-in for Outlook's COM objects, which are not on these machines. The library declares the
// Outlook interfaces itself with [TypeIdentifier], so no other assembly can implement them at
// compile time and Mono has no type equivalence: the objects are built at run time, as proxies of
// the interface types that the library's assembly holds, answering with the values given here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Castle.DynamicProxy;

namespace OutlookStandIn
{
    public static class OutlookObjects
    {
        /// <summary>
        /// The MAPI property that holds a recipient's SMTP address.
        /// </summary>
        public const string SmtpAddressProperty = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        private const string InteropNamespace = "Microsoft.Office.Interop.Outlook.";
        private const string LibraryAssembly = "BookingPluginForOffice2";

        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        /// <summary>
        /// A Recipient whose PropertyAccessor holds the given MAPI properties; asking it for any
        /// other property fails, as Outlook does.
        /// </summary>
        public static object Recipient(string name, int type, IDictionary<string, object> properties)
        {
            object accessor = Create("PropertyAccessor", new Dictionary<string, Func<object[], object>>
            {
                ["GetProperty"] = args => properties.TryGetValue((string)args[0], out object value)
                    ? value
                    : throw new COMException("The property " + args[0] + " is unknown or cannot be found.")
            });

            return Create("Recipient", new Dictionary<string, Func<object[], object>>
            {
                ["Name"] = args => name,
                ["Type"] = args => type,
                ["PropertyAccessor"] = args => accessor
            });
        }

        /// <summary>
        /// A Recipient with an SMTP address.
        /// </summary>
        public static object Recipient(string name, int type, string smtpAddress)
            => Recipient(name, type, new Dictionary<string, object> { [SmtpAddressProperty] = smtpAddress });

        public static object MailItem(string conversationId, string entryId)
            => Create("MailItem", new Dictionary<string, Func<object[], object>>
            {
                ["ConversationID"] = args => conversationId,
                ["EntryID"] = args => entryId
            });

        /// <summary>
        /// A Categories collection of Category items, each given as (CategoryID, Name).
        /// </summary>
        public static object Categories(params (string Id, string Name)[] categories)
        {
            List<object> items = categories
                .Select(c => Create("Category", new Dictionary<string, Func<object[], object>>
                {
                    ["CategoryID"] = args => c.Id,
                    ["Name"] = args => c.Name
                }))
                .ToList();

            return Create("Categories", new Dictionary<string, Func<object[], object>>
            {
                ["GetEnumerator"] = args => ((IEnumerable)items).GetEnumerator()
            });
        }

        private static object Create(string typeName, IDictionary<string, Func<object[], object>> members)
        {
            Type type = Type.GetType(InteropNamespace + typeName + ", " + LibraryAssembly, throwOnError: true);
            return Generator.CreateInterfaceProxyWithoutTarget(type, new MemberInterceptor(typeName, members));
        }

        /// <summary>
        /// Answers a property read or a method call from the members given; anything else is not
        /// part of the stand-in.
        /// </summary>
        private sealed class MemberInterceptor : IInterceptor
        {
            private readonly string _typeName;
            private readonly IDictionary<string, Func<object[], object>> _members;

            public MemberInterceptor(string typeName, IDictionary<string, Func<object[], object>> members)
            {
                _typeName = typeName;
                _members = members;
            }

            public void Intercept(IInvocation invocation)
            {
                string name = invocation.Method.Name.StartsWith("get_")
                    ? invocation.Method.Name.Substring(4)
                    : invocation.Method.Name;

                if (!_members.TryGetValue(name, out Func<object[], object> member))
                    throw new NotSupportedException("The Outlook stand-in's " + _typeName + " has no " + name + ".");

                invocation.ReturnValue = member(invocation.Arguments);
            }
        }
    }
}
