/*
 * Checks the ReflectionUtils helpers against the fixtures. These cover the assembly type listing,
 * the contract checks for classes and interfaces, the raw-generic lookups that hand back type
 * arguments, field maps built by a filter, creating generic collections from runtime types,
 * lookups of declared attributes, and member search that climbs base classes. Several assertions
 * pair a success with a failure to pin down what each check leaves out, such as the type itself,
 * interfaces, or inherited attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace FuseBox.Tests
{
    public class ReflectionUtilsTests
    {
        [Fact]
        public void GetAllLoadableTypesReadsGivenOrLoadedAssemblies()
        {
            Assert.Contains(typeof(PluginA), ReflectionUtils.GetAllLoadableTypes(typeof(PluginA).Assembly));
            Assert.DoesNotContain(typeof(Plugins), ReflectionUtils.GetAllLoadableTypes(typeof(PluginA).Assembly));
            Assert.Contains(typeof(Plugins), ReflectionUtils.GetAllLoadableTypes());
        }

        [Fact]
        public void ContractChecksFollowClassesOrInterfacesAndNeverTheTypeItself()
        {
            // IsChildOf follows the base-class chain only, and it never counts the type itself or
            // an implemented interface.
            Assert.True(ReflectionUtils.IsChildOf(typeof(PluginLeaf), typeof(PluginBase)));
            Assert.False(ReflectionUtils.IsChildOf(typeof(PluginBase), typeof(PluginBase)));
            Assert.False(ReflectionUtils.IsChildOf(typeof(ImplA), typeof(IPlugin)));
            // Implements covers interfaces only. It excludes the interface itself and ignores base
            // classes.
            Assert.True(ReflectionUtils.Implements(typeof(ImplA), typeof(IPlugin)));
            Assert.False(ReflectionUtils.Implements(typeof(IPlugin), typeof(IPlugin)));
            Assert.False(ReflectionUtils.Implements(typeof(PluginA), typeof(PluginBase)));
            // HasContract accepts either kind, including an interface that extends the filter.
            Assert.True(ReflectionUtils.HasContract(typeof(IDerivedPlugin), typeof(IPlugin)));
            Assert.True(ReflectionUtils.HasContract(typeof(PluginLeaf), typeof(PluginBase)));
            Assert.True(ReflectionUtils.HasContract(typeof(ImplA), typeof(IPlugin)));
        }

        [Fact]
        public void RawGenericContractsHandBackTypeArguments()
        {
            // SubIntHandler's arguments come from Handler<int, string>, two levels up through
            // IntHandler.
            Assert.True(ReflectionUtils.HasRawGenericContract(typeof(SubIntHandler), typeof(Handler<,>), out var args));
            Assert.Equal(new[] {typeof(int), typeof(string)}, args);
            // A closed Handler<int, string> is not a child of its own raw generic, and the out
            // array is null on failure.
            Assert.False(ReflectionUtils.IsChildOfRawGeneric(typeof(Handler<int, string>), typeof(Handler<,>), out args));
            Assert.Null(args);
            Assert.True(ReflectionUtils.HasRawGenericContract(typeof(IStringHandler), typeof(IHandler<>), out args));
            Assert.Equal(new[] {typeof(string)}, args);
            // Both an interface extending IHandler<string> and a class implementing it yield
            // string as their argument.
            Assert.True(ReflectionUtils.HasRawGenericContract(typeof(StringHandler), typeof(IHandler<>), out args));
            Assert.Equal(new[] {typeof(string)}, args);
            Assert.False(ReflectionUtils.ImplementsRawGeneric(typeof(ImplA), typeof(IHandler<>), out args));
            Assert.Null(args);
        }

        [Fact]
        public void BuildTypeMapKeepsWhatTheFilterAccepts()
        {
            // The filter is called for each field, and every field it accepts is keyed by its
            // name.
            Dictionary<string, FieldInfo> map = ReflectionUtils.BuildTypeMap(typeof(Tagged), f => f.HasAttribute<TagAttribute>());
            Assert.Equal(new[] {"marked"}, map.Keys);
            Assert.Equal(typeof(Tagged).GetField("marked"), map["marked"]);
        }

        [Fact]
        public void UnityTypeMapKeepsOnlySerializedFields()
        {
            // Only the public instance field and the private [SerializeField] field survive. The
            // private, static, readonly, const and [NonSerialized] fields are all dropped.
            Assert.Equal(new[] {"kept", "visible"},
                ReflectionUtils.BuildTypeMap(typeof(Serialized), TypeMaps.UNITY).Keys.OrderBy(k => k));
        }

        [Fact]
        public void CreatesGenericCollections()
        {
            // CreateGenericList returns a real List<int> behind the non-generic IList, so adding a
            // boxed int works.
            IList list = ReflectionUtils.CreateGenericList(typeof(int));
            list.Add(3);
            Assert.IsType<List<int>>(list);
            IDictionary dict = ReflectionUtils.CreateGenericDict(typeof(string), typeof(int));
            dict.Add("one", 1);
            Assert.IsType<Dictionary<string, int>>(dict);
            Assert.Equal(1, dict["one"]);
        }

        [Fact]
        public void AttributeLookupsReadDeclaredAttributesOnly()
        {
            Assert.Equal("tagged", typeof(Tagged).GetAttribute<TagAttribute>().name);
            Assert.True(typeof(Tagged).HasAttribute<TagAttribute>());
            // GetAttribute and HasAttribute read only declared attributes, so TaggedChild shows
            // nothing even though ByAttribute reports it.
            Assert.Null(typeof(TaggedChild).GetAttribute<TagAttribute>());
            Assert.False(typeof(TaggedChild).HasAttribute<TagAttribute>());
            Assert.Equal("field", typeof(Tagged).GetField("marked").GetAttribute<TagAttribute>().name);
            Assert.Null(typeof(Tagged).GetField("plain").GetAttribute<TagAttribute>());
            Assert.False(typeof(Tagged).GetField("plain").HasAttribute<TagAttribute>());
        }

        [Fact]
        public void RawGenericCastsWalkTheBaseChain()
        {
            // CastToRaw walks SubIntHandler's bases until it reaches a base closing Handler<,>,
            // and returns that closed type.
            Assert.Equal(typeof(Handler<int, string>), typeof(SubIntHandler).CastToRaw(typeof(Handler<,>)));
            Assert.True(typeof(Handler<int, string>).IsSubclassOfRaw(typeof(Handler<,>)));
            // IsSubclassOfRaw does not follow implemented interfaces.
            Assert.False(typeof(StringHandler).IsSubclassOfRaw(typeof(IHandler<>)));
            // Index 1 picks Handler's second argument, which is string.
            Assert.Equal(typeof(string), typeof(SubIntHandler).GetRawArg(typeof(Handler<,>), 1));
            // GetRawArg returns null when no base closes the raw generic.
            Assert.Null(typeof(PluginA).GetRawArg(typeof(Handler<,>), 0));
            // Handler<,> has two arguments, so index 2 is out of range.
            Assert.Throws<IndexOutOfRangeException>(() => typeof(IntHandler).GetRawArg(typeof(Handler<,>), 2));
        }

        [Fact]
        public void GetMemberRecurseFindsPrivateMembersOfBaseClasses()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // A plain GetMember does not see a base class's private field, but GetMemberRecurse
            // climbs to PluginBase and returns null once no base declares the name.
            Assert.Empty(typeof(PluginLeaf).GetMember("secret", MemberTypes.Field, flags));
            Assert.Equal(typeof(PluginBase),
                typeof(PluginLeaf).GetMemberRecurse("secret", MemberTypes.Field, flags).DeclaringType);
            Assert.Null(typeof(PluginLeaf).GetMemberRecurse("missing", MemberTypes.Field, flags));
        }
    }
}
