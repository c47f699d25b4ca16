using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LansaRio.MouseKeyHook
{
    /// <summary>
    /// Represents a concatenation of key presses which are all simultaneously pressed. Example: shift + ctrl + D
    /// </summary>
    public class KeyCombination
    {

        /// <summary>
        /// Guards pressedKeys in these methods and in ToString. Code that uses the public field
        /// directly bypasses the lock.
        /// </summary>
        object locker = new object();

        /// <summary>
        /// Adds the keys that the user has simultaneously pressed
        /// </summary>
        /// <param name="ka">The keys that are pressed</param>
        public void addKeys(KeyEventArgs ka)
        {
            lock (locker)
            {
                // The HashSet ignores repeated key-down events for a key already held.
                pressedKeys.Add(ka.KeyCode);
            }
        }

        /// <summary>
        /// Removes the given keys from being simultaneously pressed, not considered further for key combinations
        /// </summary>
        /// <param name="ka"></param>
        public void removeKeys(KeyEventArgs ka)
        {
            lock (locker)
            {
                pressedKeys.Remove(ka.KeyCode);
            }
        }

        /// <summary>
        /// Gets a string representing the pressed keys
        /// </summary>
        /// <returns>A <see cref="String" /> that represents this instance.</returns>
        public override string ToString()
        {
            lock (locker)
            {
                string str = "";
                bool first = true;
                // Keys are joined with " + " in set enumeration order, e.g. "ShiftKey + D". An
                // empty set gives "".
                foreach (Keys k in pressedKeys)
                {
                    if (first)
                    {
                        str += k.ToString();
                    }
                    else
                    {
                        str += " + " + k.ToString();
                    }
                    first = false;
                }
                return str;
            }
        }


        /// <summary>
        /// The keys which are simultanouesly pressed
        /// </summary>
        public HashSet<Keys> pressedKeys = new HashSet<Keys>();

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCombination"/> class, either by a string in the format given in <see cref="ToString"/>, or by a given set of keys.
        /// E.g. ToString of "shift + ctrl + A" would create a KeyCombination where keys shift, ctrl and A are simultaneously pressed.
        /// </summary>
        /// <param name="keyString">The key string.</param>
        public KeyCombination(string keyString = null)
        {
            if (!string.IsNullOrWhiteSpace(keyString))
            {
                // The char array splits on ' ' and '+' separately, so "ShiftKey + D" also yields
                // empty entries, which are skipped. Enum.Parse is case-sensitive and throws
                // ArgumentException for an unknown name.
                string[] keyStrings = keyString.Split(" + ".ToArray());
                foreach (string ks in keyStrings)
                {
                    if (!string.IsNullOrWhiteSpace(ks))
                    {
                        pressedKeys.Add((Keys)Enum.Parse(typeof(Keys), ks));
                    }
                }
            }
        }


        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance, regarding the pressed keys.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is KeyCombination))
            {
                return false;
            }

            return pressedKeys.SetEquals(((KeyCombination)obj).pressedKeys);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int prime = 17;
            foreach (Keys k in pressedKeys)
            {
                // Key hashes are summed onto the seed of 17. The result does not depend on the
                // enumeration order of the set.
                prime = prime + k.GetHashCode();
            }
            return prime;
        }
    }
}
