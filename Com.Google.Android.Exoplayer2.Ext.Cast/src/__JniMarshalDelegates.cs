/*
 * Delegate shapes for JNI callbacks: one that returns an object from one argument, and one that
 * returns nothing and takes no argument.
 */
using System;

internal delegate IntPtr _JniMarshal_PPL_L(IntPtr jnienv, IntPtr klass, IntPtr p0);

internal delegate void _JniMarshal_PP_V(IntPtr jnienv, IntPtr klass);
