// Stand-in of the Windows registry (Microsoft.Win32.Registry / RegistryKey) over an in-memory tree, as
// netstandard2.1 has no registry. HKEY_CURRENT_USER starts with the key Unity's player keeps its
// PlayerPrefs in, Software\{Application.companyName}\{Application.productName}. Values are stored as
// .NET stores them: an int as a DWORD, a string, string[] or byte[] as itself, anything else as its text.
using System;
using System.Collections.Generic;

namespace Microsoft.Win32
{
    public static class Registry
    {
        private static readonly RegistryKey.Node s_CurrentUser = new RegistryKey.Node();

        public static readonly RegistryKey CurrentUser = new RegistryKey(s_CurrentUser, "HKEY_CURRENT_USER", true);

        static Registry()
        {
            ResetStore();
        }

        // PlayerLoop.Reset: forget every key and value, keep only the player's key.
        internal static void ResetStore()
        {
            s_CurrentUser.Clear();
            var node = s_CurrentUser;
            foreach (var part in new[] { "Software", UnityEngine.Application.companyName, UnityEngine.Application.productName })
            {
                if (!node.Children.TryGetValue(part, out var child))
                {
                    child = new RegistryKey.Node();
                    node.Children[part] = child;
                }
                node = child;
            }
        }
    }

    public sealed class RegistryKey : MarshalByRefObject
    {
        internal sealed class Node
        {
            internal readonly Dictionary<string, Node> Children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
            internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            internal void Clear()
            {
                Children.Clear();
                Values.Clear();
            }
        }

        private readonly Node m_Node;
        private readonly string m_Name;
        private readonly bool m_Writable;
        private bool m_Closed;

        internal RegistryKey(Node node, string name, bool writable)
        {
            m_Node = node;
            m_Name = name;
            m_Writable = writable;
        }

        public RegistryKey OpenSubKey(string name)
        {
            return OpenSubKey(name, false);
        }

        // Null when the key does not exist; path parts are separated by '\'.
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            EnsureOpen();
            var node = m_Node;
            foreach (var part in name.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!node.Children.TryGetValue(part, out node))
                {
                    return null;
                }
            }
            // Hands back a writable key whenever writable is true, with no permission check,
            // unlike Windows, where OpenSubKey can throw SecurityException when access is denied.
            return new RegistryKey(node, m_Name + "\\" + name.Trim('\\'), writable);
        }

        public object GetValue(string name)
        {
            EnsureOpen();
            if (!m_Node.Values.TryGetValue(name ?? "", out var value))
            {
                return null;
            }
            return value is Array array ? array.Clone() : value;
        }

        public void SetValue(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            EnsureWritable();
            object stored;
            switch (value)
            {
                case int _:
                case string _:
                    stored = value;
                    break;
                case byte[] bytes:
                    stored = bytes.Clone();
                    break;
                case string[] strings:
                    stored = strings.Clone();
                    break;
                case Array _:
                    throw new ArgumentException("RegistryKey.SetValue does not allow a value of this array type.");
                default:
                    stored = value.ToString();
                    break;
            }
            m_Node.Values[name ?? ""] = stored;
        }

        public void DeleteValue(string name)
        {
            EnsureWritable();
            if (!m_Node.Values.Remove(name ?? ""))
            {
                throw new ArgumentException("No value exists with that name.");
            }
        }

        public void Close()
        {
            m_Closed = true;
        }

        private void EnsureOpen()
        {
            if (m_Closed)
            {
                throw new ObjectDisposedException(m_Name, "Cannot access a closed registry key.");
            }
        }

        private void EnsureWritable()
        {
            EnsureOpen();
            if (!m_Writable)
            {
                throw new UnauthorizedAccessException("Cannot write to the registry key.");
            }
        }
    }
}
