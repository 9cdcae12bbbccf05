#pragma warning disable CS9113 // Parameter is unread.
#pragma warning disable 1591
namespace App.Serialization
{
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(a))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(abf))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(b))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.F<global::C.u[]>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::C.u>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::C.u[]>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::c.a[]>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.F<global::c.a[]>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::c.d[]>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::C.x>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<global::C.Z>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::c.e<string>))]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "9.0.12.6610")]
    internal partial class AppJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Has no fields, so every instance behaves the same and a single instance can be reused.
        /// </summary>
        private sealed class PropertyProviderOne
        {
            public PropertyProviderOne() { }
            /// <summary>
            /// The context argument `ba` is never read, so the result does not vary with the
            /// context passed in. Only the static field `cbe` reaches `aH`.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.aH(cbe);
        }
/// <summary>
/// Follows the same pattern as the first provider, with a different static field and target method.
/// </summary>
private sealed class PropertyProviderTwo
        {
            public PropertyProviderTwo() { }
            /// <summary>
            /// `ba` is ignored here as well. Any change to `cbf` or `aI` alters what this provider
            /// returns for every context.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.aI(cbf);
        }
private sealed class PropertyProviderThree
        {
            public PropertyProviderThree() { }
            /// <summary>
            /// `aJ` is called with `cbg`. Which of the registered types this serves is not shown in
            /// these lines.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.aJ(cbg);
        }
private sealed class PropertyProviderFour
        {
            public PropertyProviderFour() { }
            /// <summary>
            /// The target method `d` takes `cbh` as its argument, and the context parameter is
            /// discarded.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.d(cbh);
        }
private sealed class PropertyProviderFive
        {
            public PropertyProviderFive() { }
            /// <summary>
            /// `F` here is a static method of the outer class, which differs from the generic type
            /// `c.F` named in the attributes above.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.F(cbi);
        }
private sealed class PropertyProviderSix
        {
            public PropertyProviderSix() { }
            /// <summary>
            /// The call passes `cbj` to `g` and ignores `ba`.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.g(cbj);
        }
private sealed class PropertyProviderSeven
        {
            public PropertyProviderSeven() { }
            /// <summary>
            /// `I` receives `cbk`, and no instance data of this provider is involved.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.I(cbk);
        }
private sealed class PropertyProviderEight
        {
            public PropertyProviderEight() { }
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.J(cbl);
        }
private sealed class PropertyProviderNine
        {
            public PropertyProviderNine() { }
            /// <summary>
            /// `k` is called with `cbm`, following the same delegation as the other providers.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.k(cbm);
        }
private sealed class PropertyProviderTen
        {
            public PropertyProviderTen() { }
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.l(cbn);
        }
private sealed class PropertyProviderEleven
        {
            public PropertyProviderEleven() { }
            /// <summary>
            /// This is the last provider. It passes `cbo` to `N`, and like the other ten it never
            /// reads the context argument.
            /// </summary>
            internal global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetProperties(global::System.Text.Json.Serialization.JsonSerializerContext ba) => global::App.Serialization.AppJsonContext.N(cbo);
        }
    }
}
#pragma warning restore 1591
