/*
 * Opaque handles for native values: each class wraps a raw pointer in a HandleRef, and getCPtr
 * passes that pointer to interop calls, giving a zero pointer for a null wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace mixpanel.detail {
	public class SWIGTYPE_p_Value {
		private HandleRef swigCPtr;

		internal SWIGTYPE_p_Value(IntPtr cPtr, bool futureUse) {
			// HandleRef ties the pointer to this wrapper, so the wrapper stays reachable during a
			// native call that uses it.
			swigCPtr = new HandleRef(this, cPtr);
		}

		protected SWIGTYPE_p_Value() {
			swigCPtr = new HandleRef(null, IntPtr.Zero);
		}

		internal static HandleRef getCPtr(SWIGTYPE_p_Value obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
	}

	public class SWIGTYPE_p_std__wstring {
		private HandleRef swigCPtr;

		internal SWIGTYPE_p_std__wstring(IntPtr cPtr, bool futureUse) {
			swigCPtr = new HandleRef(this, cPtr);
		}

		protected SWIGTYPE_p_std__wstring() {
			swigCPtr = new HandleRef(null, IntPtr.Zero);
		}

		internal static HandleRef getCPtr(SWIGTYPE_p_std__wstring obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
	}
}
