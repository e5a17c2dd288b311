/*
 * Wraps a callback for a changed value: Update invokes the delegate's method on its target with
 * the value and unboxes the result to bool, so that method must return bool.
 */
using System;

namespace Core.Screens
{
    public class TextPromptValue
    {
        public delegate bool ValueChanged(object value);
        public TextPromptValueType Type = TextPromptValueType.String;
        public object value = null;
        public Delegate HandleValueChange = null;

        public TextPromptValue(Delegate aHandler)
        {
            HandleValueChange = aHandler;
        }
        public bool Update(object value)
        {
            return (bool)this.HandleValueChange.Method.Invoke(HandleValueChange.Target, new object[] { value });
        }
    }
}
