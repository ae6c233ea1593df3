/*
 * Provides disposable helpers that own unmanaged memory for interop. marshal_context holds a
 * linked list of objects, and disposing it disposes each entry that implements IDisposable, so
 * whatever is added to the list shares the context's lifetime. MarshalledUniString copies a
 * managed string into a UTF-16 global-memory block and writes its address into the caller's
 * pointer. NativeBuffer frees a native pointer through HashMapHelpers. Both reset their pointer
 * after freeing.
 */
using System;

namespace msclr
{
    namespace interop
    {
        // internal use only 
        internal class context_node_base { public static bool _Needs_Context = true; };

        internal class marshal_context : IDisposable
        {
            /// <summary>
            /// Entries are visited in insertion order on cleanup; the as-cast below skips any entry
            /// without IDisposable.
            /// </summary>
            internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

            /// <summary>
            /// The list is not cleared, so disposing twice disposes every entry again; each entry
            /// frees its memory only once.
            /// </summary>
            private void CleanUp()
            {
                foreach (var obj in _clean_up_list)
                {
                    var dispose = obj as IDisposable;
                    if (dispose != null)
                    {
                        dispose.Dispose();
                    }
                }
            }

            protected virtual void Dispose(bool IsDisposing)
            {
                if (IsDisposing)
                {
                    CleanUp();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        };

        internal class NativeBuffer : context_node_base, IDisposable
        {
            unsafe private sbyte* _ptr;

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Both the disposing and the finalizer path free the pointer, because native memory is
            /// released by neither the garbage collector nor anything else here.
            /// </summary>
            protected virtual unsafe void Dispose(bool IsDisposing)
            {
                if (IsDisposing)
                {
                    HashMapHelpers.FreeNativeBuffer((void*)_ptr);
                }
                else
                {
                    HashMapHelpers.FreeNativeBuffer((void*)_ptr);
                }
                // Reset, so a second Dispose hands on null and frees nothing again.
                _ptr = null;
            }
        }

        internal class MarshalledUniString : context_node_base, IDisposable
        {
            private IntPtr _ip;

            // Constructor
            public unsafe MarshalledUniString(char** _to_object, String _from_object)
            {
                // StringToHGlobalUni allocates a null-terminated UTF-16 copy; a null string yields
                // IntPtr.Zero, so the caller's pointer becomes null and FreeString later skips
                // freeing.
                _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
                *_to_object = (char*)_ip.ToPointer();
            }

            /// <summary>
            /// The pointer is reset after freeing, so a second call frees nothing.
            /// </summary>
            private void FreeString()
            {
                if (_ip != System.IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                _ip = System.IntPtr.Zero;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Both branches free the string, since the global block lives outside the managed
            /// heap.
            /// </summary>
            protected virtual void Dispose(bool IsDisposing)
            {
                if (!IsDisposing)
                {
                    FreeString();
                }
                else
                {
                    FreeString();
                }
            }
        }
    }
}
