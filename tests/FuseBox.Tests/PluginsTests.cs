/*
 * Checks each Plugins scan over this test assembly, covering which types it reports, which kinds
 * of filter it rejects, and both of its calling forms: a callback, and a returned sequence.
 * Results are sorted by name before comparing, because the tests do not fix the order of a scan.
 * Collect turns the callback form into a list, so both forms are compared the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace FuseBox.Tests
{
    public class PluginsTests
    {
        /// <summary>
        /// Scanning only the test assembly limits every result to the fixture types.
        /// </summary>
        private static readonly Assembly Asm = typeof(PluginsTests).Assembly;

        /// <summary>
        /// Collect passes found.Add as the callback and returns whatever the scan reported through
        /// it.
        /// </summary>
        private static List<Type> Collect(Action<Action<Type>> scan)
        {
            var found = new List<Type>();
            scan(found.Add);
            return found;
        }

        [Fact]
        public void ByContractPicksTheSearchFromTheFilter()
        {
            // With a class filter, only concrete descendants come back: the abstract PluginMid and
            // PluginBase itself are left out.
            Assert.Equal(new[] {typeof(PluginA), typeof(PluginLeaf)},
                Plugins.ByContract(typeof(PluginBase), Asm).OrderBy(t => t.Name));
            // With an interface filter, the abstract AbstractImpl and the derived interface
            // IDerivedPlugin are kept. This shows that the filter's kind picks which search runs.
            Assert.Equal(new[] {typeof(AbstractImpl), typeof(IDerivedPlugin), typeof(ImplA)},
                Collect(cb => Plugins.ByContract<IPlugin>(cb, Asm)).OrderBy(t => t.Name));
            // The sequence form of ByContract throws on a null filter as soon as it is called,
            // without waiting for enumeration.
            Assert.Throws<ArgumentNullException>(() => Plugins.ByContract((Type) null, Asm));
            Assert.Throws<ArgumentNullException>(() => Plugins.ByContract(null, _ => { }, Asm));
        }

        [Fact]
        public void ByParentReportsConcreteDescendantsAndRejectsInterfaces()
        {
            Assert.Equal(new[] {typeof(PluginA), typeof(PluginLeaf)},
                Collect(cb => Plugins.ByParent<PluginBase>(cb, Asm)).OrderBy(t => t.Name));
            // The callback form rejects an interface filter at call time.
            Assert.Throws<ArgumentException>(() => Plugins.ByParent(typeof(IPlugin), _ => { }, Asm));
            // The iterator form checks its filter only once enumeration starts.
            IEnumerable<Type> lazy = Plugins.ByParent(typeof(IPlugin), Asm);
            // ToList forces enumeration, which is the point where the lazy form throws.
            Assert.Throws<ArgumentException>(() => lazy.ToList());
        }

        [Fact]
        public void ByGenericParentReportsTypeArguments()
        {
            // Each result holds the type and then up to three type arguments, with unused slots
            // left null.
            var found = new List<(Type, Type, Type, Type)>();
            Plugins.ByGenericParent(typeof(Handler<,>), (t, a, b, c) => found.Add((t, a, b, c)), Asm);
            // SubIntHandler is reported with the arguments it inherits through IntHandler, while
            // the open Handler<,> itself is not reported.
            var expected = new[]
            {
                (typeof(IntHandler), typeof(int), typeof(string), (Type) null),
                (typeof(SubIntHandler), typeof(int), typeof(string), (Type) null)
            };
            Assert.Equal(expected, found.OrderBy(f => f.Item1.Name));
            Assert.Equal(expected, Plugins.ByGenericParent(typeof(Handler<,>), Asm).OrderBy(f => f.Item1.Name));
            // An interface given to ByGenericParent is rejected once enumeration starts.
            Assert.Throws<ArgumentException>(() => Plugins.ByGenericParent(typeof(IHandler<>), Asm).ToList());
        }

        [Fact]
        public void ByInterfaceKeepsAbstractClassesAndDerivedInterfaces()
        {
            // Unlike ByParent, ByInterface keeps abstract classes and interfaces that extend the
            // filter.
            Assert.Equal(new[] {typeof(AbstractImpl), typeof(IDerivedPlugin), typeof(ImplA)},
                Plugins.ByInterface<IPlugin>(Asm).OrderBy(t => t.Name));
            // A class filter is not accepted as an interface.
            Assert.Throws<ArgumentException>(() => Plugins.ByInterface(typeof(PluginBase), _ => { }, Asm));
        }

        [Fact]
        public void ByGenericInterfaceReportsTypeArguments()
        {
            var found = new List<(Type, Type, Type, Type)>();
            Plugins.ByGenericInterface(typeof(IHandler<>), (t, a, b, c) => found.Add((t, a, b, c)), Asm);
            // Both an interface and a class closing IHandler<string> are reported, each with one
            // argument and two null slots.
            var expected = new[]
            {
                (typeof(IStringHandler), typeof(string), (Type) null, (Type) null),
                (typeof(StringHandler), typeof(string), (Type) null, (Type) null)
            };
            Assert.Equal(expected, found.OrderBy(f => f.Item1.Name));
            Assert.Equal(expected, Plugins.ByGenericInterface(typeof(IHandler<>), Asm).OrderBy(f => f.Item1.Name));
            // A generic class given to ByGenericInterface is rejected when the sequence is
            // enumerated.
            Assert.Throws<ArgumentException>(() => Plugins.ByGenericInterface(typeof(Handler<,>), Asm).ToList());
        }

        [Fact]
        public void ByAttributeFindsInheritedAttributesAndRejectsOtherTypes()
        {
            var typed = new List<(Type, string)>();
            // TaggedChild is reported with the parent's attribute instance because TagAttribute is
            // Inherited. The tag on the marked field adds no extra type.
            Plugins.ByAttribute<TagAttribute>((t, a) => typed.Add((t, a.name)), Asm);
            Assert.Equal(new[] {(typeof(Tagged), "tagged"), (typeof(TaggedChild), "tagged")},
                typed.OrderBy(f => f.Item1.Name));
            Assert.Equal(new[] {typeof(Tagged), typeof(TaggedChild)},
                Plugins.ByAttribute<TagAttribute>(Asm).Select(f => f.Item1).OrderBy(t => t.Name));
            // Two MultiTag attributes still produce a single report for TwiceTagged.
            Assert.Equal(new[] {typeof(TwiceTagged)}, Collect(cb => Plugins.ByAttribute<MultiTagAttribute>((t, a) => cb(t), Asm)));
            Assert.Equal(new[] {typeof(TwiceTagged)}, Plugins.ByAttribute<MultiTagAttribute>(Asm).Select(f => f.Item1));
            // A type that is not an attribute is rejected in both the callback and the sequence
            // forms.
            Assert.Throws<ArgumentException>(() => Plugins.ByAttribute(typeof(PluginA), (t, a) => { }, Asm));
            Assert.Throws<ArgumentException>(() => Plugins.ByAttribute(typeof(PluginA), Asm).ToList());
        }
    }
}
