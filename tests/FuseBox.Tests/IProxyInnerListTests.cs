/*
 * Drives IProxyInnerList only through the IList and IEnumerator interfaces, with one item deriving
 * from UnityEngine.Object and one plain item. The tests check that indexing, insertion,
 * replacement and removal hand back the very same instances. They also check that CopyTo validates
 * its target, and that the enumerator can be reset and ends without going past the last item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FuseBox.Internal;
using Xunit;

namespace FuseBox.Tests
{
    public class IProxyInnerListTests
    {
        private readonly IItem unity = new UnityItem();
        private readonly IItem plain = new PlainItem();
        /// <summary>
        /// The field initializers run again for every test, so each test starts with an empty list.
        /// </summary>
        private readonly IList<IItem> list = new IProxyInnerList<IItem, ItemProxy>();

        [Fact]
        public void EditsThroughIList()
        {
            list.Add(plain);
            list.Insert(0, unity);
            Assert.Equal(2, list.Count);
            Assert.Same(unity, list[0]);
            Assert.Same(plain, list[1]);
            Assert.Equal(1, list.IndexOf(plain));
            // Lookups compare by identity here: a fresh PlainItem is not found, even though it is
            // the same type.
            Assert.Equal(-1, list.IndexOf(new PlainItem()));
            Assert.True(list.Contains(unity));

            list[0] = plain;
            list[1] = unity;
            Assert.Equal(new[] {plain, unity}, list);

            Assert.True(list.Remove(unity));
            // A second Remove finds nothing and returns false, without throwing.
            Assert.False(list.Remove(unity));
            list.Add(unity);
            list.RemoveAt(0);
            Assert.Equal(new[] {unity}, list);
            list.Clear();
            Assert.Empty(list);
        }

        [Fact]
        public void CopyToChecksItsArguments()
        {
            list.Add(unity);
            list.Add(plain);
            var array = new IItem[3];
            // With index 1 the copy leaves slot 0 untouched, and it stays null.
            list.CopyTo(array, 1);
            Assert.Equal(new[] {null, unity, plain}, array);
            Assert.Throws<ArgumentNullException>(() => list.CopyTo(null, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.CopyTo(array, -1));
            // From index 2, only one slot is left for two items, so the copy is refused.
            Assert.Throws<ArgumentException>(() => list.CopyTo(array, 2));
        }

        [Fact]
        public void EnumeratorStopsAtTheEnd()
        {
            list.Add(unity);
            list.Add(plain);
            IEnumerator<IItem> enumerator = list.GetEnumerator();
            Assert.True(enumerator.MoveNext());
            Assert.Same(unity, ((IEnumerator) enumerator).Current);
            Assert.True(enumerator.MoveNext());
            Assert.Same(plain, enumerator.Current);
            Assert.False(enumerator.MoveNext());
            // Past the end, the generic Current returns null, while the non-generic Current
            // throws.
            Assert.Null(enumerator.Current);
            Assert.Throws<InvalidOperationException>(() => ((IEnumerator) enumerator).Current);
            // Reset returns the enumerator to its start, so the first item comes back.
            enumerator.Reset();
            Assert.True(enumerator.MoveNext());
            Assert.Same(unity, enumerator.Current);
        }
    }
}
