/// <summary>
///   一个强类型的资源类，用于查找本地化的字符串等。
/// </summary>
// 此类是由 StronglyTypedResourceBuilder
// 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
// 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
// (以 /str 作为命令选项)，或重新生成 VS 项目。
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class UiResources {
	
	private static global::System.Resources.ResourceManager resourceMan;
	
	private static global::System.Globalization.CultureInfo resourceCulture;
	
	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal UiResources() {
	}
	
    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
	internal static global::System.Resources.ResourceManager ResourceManager() {
		if ((resourceMan == null)) {
			global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(CallerCheck.anw(1061145553), typeof(UiResources).Assembly);
			resourceMan = temp;
		}
		return resourceMan;
	}
	
    /// <summary>
    ///   使用此强类型资源类，为所有资源查找
    ///   重写当前线程的 CurrentUICulture 属性。
    /// </summary>
	internal static global::System.Globalization.CultureInfo GetCulture() {
		return resourceCulture;
	}
	
	internal static void SetCulture(global::System.Globalization.CultureInfo a) {
		resourceCulture = a;
	}
	
	internal static string LocalizedText001() {
		return ResourceManager().GetString(CallerCheck.anw(1061137698), resourceCulture);
	}
	
	internal static string LocalizedText002() {
		return ResourceManager().GetString(CallerCheck.anw(1061137752), resourceCulture);
	}
	
	internal static string LocalizedText003() {
		return ResourceManager().GetString(CallerCheck.anw(1061137781), resourceCulture);
	}
	
	internal static string LocalizedText004() {
		return ResourceManager().GetString(CallerCheck.anw(1061137771), resourceCulture);
	}
	
	internal static string LocalizedText005() {
		return ResourceManager().GetString(CallerCheck.anw(1061137541), resourceCulture);
	}
	
	internal static string LocalizedText006() {
		return ResourceManager().GetString(CallerCheck.anw(1061137586), resourceCulture);
	}
	
	internal static string LocalizedText007() {
		return ResourceManager().GetString(CallerCheck.anw(1061137572), resourceCulture);
	}
	
	internal static string LocalizedText008() {
		return ResourceManager().GetString(CallerCheck.anw(1061137624), resourceCulture);
	}
	
	internal static string LocalizedText009() {
		return ResourceManager().GetString(CallerCheck.anw(1061137634), resourceCulture);
	}
	
	internal static string LocalizedText010() {
		return ResourceManager().GetString(CallerCheck.anw(1061137429), resourceCulture);
	}
	
	internal static string LocalizedText011() {
		return ResourceManager().GetString(CallerCheck.anw(1061137434), resourceCulture);
	}
	
	internal static string LocalizedText012() {
		return ResourceManager().GetString(CallerCheck.anw(1061137419), resourceCulture);
	}
	
	internal static string LocalizedText013() {
		return ResourceManager().GetString(CallerCheck.anw(1061137468), resourceCulture);
	}
	
	internal static string LocalizedText014() {
		return ResourceManager().GetString(CallerCheck.anw(1061137452), resourceCulture);
	}
	
	internal static string LocalizedText015() {
		return ResourceManager().GetString(CallerCheck.anw(1061137498), resourceCulture);
	}
	
	internal static string LocalizedText016() {
		return ResourceManager().GetString(CallerCheck.anw(1061137526), resourceCulture);
	}
	
	internal static string LocalizedText017() {
		return ResourceManager().GetString(CallerCheck.anw(1061137529), resourceCulture);
	}
	
	internal static string LocalizedText018() {
		return ResourceManager().GetString(CallerCheck.anw(1061135247), resourceCulture);
	}
	
	internal static string LocalizedText019() {
		return ResourceManager().GetString(CallerCheck.anw(1061135267), resourceCulture);
	}
	
	internal static string LocalizedText020() {
		return ResourceManager().GetString(CallerCheck.anw(1061135322), resourceCulture);
	}
	
	internal static string LocalizedText021() {
		return ResourceManager().GetString(CallerCheck.anw(1061135307), resourceCulture);
	}
	
	internal static string LocalizedText022() {
		return ResourceManager().GetString(CallerCheck.anw(1061135358), resourceCulture);
	}
	
	internal static string LocalizedText023() {
		return ResourceManager().GetString(CallerCheck.anw(1061135336), resourceCulture);
	}
	
	internal static string LocalizedText024() {
		return ResourceManager().GetString(CallerCheck.anw(1061135107), resourceCulture);
	}
	
	internal static string LocalizedText025() {
		return ResourceManager().GetString(CallerCheck.anw(1061135137), resourceCulture);
	}
	
	internal static string LocalizedText026() {
		return ResourceManager().GetString(CallerCheck.anw(1061135185), resourceCulture);
	}
	
	internal static string LocalizedText027() {
		return ResourceManager().GetString(CallerCheck.anw(1061135173), resourceCulture);
	}
	
	internal static string LocalizedText028() {
		return ResourceManager().GetString(CallerCheck.anw(1061135220), resourceCulture);
	}
	
	internal static string LocalizedText029() {
		return ResourceManager().GetString(CallerCheck.anw(1061135206), resourceCulture);
	}
	
	internal static string LocalizedText030() {
		return ResourceManager().GetString(CallerCheck.anw(1061135007), resourceCulture);
	}
	
	internal static string LocalizedText031() {
		return ResourceManager().GetString(CallerCheck.anw(1061135038), resourceCulture);
	}
	
	internal static string LocalizedText032() {
		return ResourceManager().GetString(CallerCheck.anw(1061135066), resourceCulture);
	}
	
	internal static string LocalizedText033() {
		return ResourceManager().GetString(CallerCheck.anw(1061135096), resourceCulture);
	}
	
	internal static string LocalizedText034() {
		return ResourceManager().GetString(CallerCheck.anw(1061134872), resourceCulture);
	}
	
	internal static string LocalizedText035() {
		return ResourceManager().GetString(CallerCheck.anw(1061137864), resourceCulture);
	}
	
	internal static string LocalizedText036() {
		return ResourceManager().GetString(CallerCheck.anw(1061134856), resourceCulture);
	}
	
	internal static string LocalizedText037() {
		return ResourceManager().GetString(CallerCheck.anw(1061134882), resourceCulture);
	}
	
	internal static string LocalizedText038() {
		return ResourceManager().GetString(CallerCheck.anw(1061134929), resourceCulture);
	}
	
	internal static string LocalizedText039() {
		return ResourceManager().GetString(CallerCheck.anw(1061134914), resourceCulture);
	}
	
	internal static string LocalizedText040() {
		return ResourceManager().GetString(CallerCheck.anw(1061134947), resourceCulture);
	}
	
	internal static string LocalizedText041() {
		return ResourceManager().GetString(CallerCheck.anw(1061134738), resourceCulture);
	}
	
	internal static string LocalizedText042() {
		return ResourceManager().GetString(CallerCheck.anw(1061134771), resourceCulture);
	}
	
	internal static string LocalizedText043() {
		return ResourceManager().GetString(CallerCheck.anw(1061134762), resourceCulture);
	}
	
	internal static string LocalizedText044() {
		return ResourceManager().GetString(CallerCheck.anw(1061134785), resourceCulture);
	}
	
	internal static string LocalizedText045() {
		return ResourceManager().GetString(CallerCheck.anw(1061134821), resourceCulture);
	}
	
	internal static string LocalizedText046() {
		return ResourceManager().GetString(CallerCheck.anw(1061134618), resourceCulture);
	}
	
	internal static string LocalizedText047() {
		return ResourceManager().GetString(CallerCheck.anw(1061134643), resourceCulture);
	}
	
	internal static string LocalizedText048() {
		return ResourceManager().GetString(CallerCheck.anw(1061134636), resourceCulture);
	}
	
	internal static string LocalizedText049() {
		return ResourceManager().GetString(CallerCheck.anw(1061134673), resourceCulture);
	}
	
	internal static string LocalizedText050() {
		return ResourceManager().GetString(CallerCheck.anw(1061134657), resourceCulture);
	}
	
	internal static string LocalizedText051() {
		return ResourceManager().GetString(CallerCheck.anw(1061134710), resourceCulture);
	}
	
	internal static string LocalizedText052() {
		return ResourceManager().GetString(CallerCheck.anw(1061134689), resourceCulture);
	}
	
	internal static string LocalizedText053() {
		return ResourceManager().GetString(CallerCheck.anw(1061134484), resourceCulture);
	}
	
	internal static string LocalizedText054() {
		return ResourceManager().GetString(CallerCheck.anw(1061134478), resourceCulture);
	}
	
	internal static string LocalizedText055() {
		return ResourceManager().GetString(CallerCheck.anw(1061134524), resourceCulture);
	}
	
	internal static string LocalizedText056() {
		return ResourceManager().GetString(CallerCheck.anw(1061134549), resourceCulture);
	}
	
	internal static string LocalizedText057() {
		return ResourceManager().GetString(CallerCheck.anw(1061134541), resourceCulture);
	}
	
	internal static string LocalizedText058() {
		return ResourceManager().GetString(CallerCheck.anw(1061134565), resourceCulture);
	}
	
	internal static string LocalizedText059() {
		return ResourceManager().GetString(CallerCheck.anw(1061134359), resourceCulture);
	}
	
	internal static string LocalizedText060() {
		return ResourceManager().GetString(CallerCheck.anw(1061134361), resourceCulture);
	}
	
	internal static string LocalizedText061() {
		return ResourceManager().GetString(CallerCheck.anw(1061134384), resourceCulture);
	}
	
	internal static string LocalizedText062() {
		return ResourceManager().GetString(CallerCheck.anw(1061134370), resourceCulture);
	}
	
	internal static string LocalizedText063() {
		return ResourceManager().GetString(CallerCheck.anw(1061134416), resourceCulture);
	}
	
	internal static string LocalizedText064() {
		return ResourceManager().GetString(CallerCheck.anw(1061134456), resourceCulture);
	}
	
	internal static string LocalizedText065() {
		return ResourceManager().GetString(CallerCheck.anw(1061136277), resourceCulture);
	}
	
	internal static string LocalizedText066() {
		return ResourceManager().GetString(CallerCheck.anw(1061136259), resourceCulture);
	}
	
	internal static string LocalizedText067() {
		return ResourceManager().GetString(CallerCheck.anw(1061136354), resourceCulture);
	}
	
	internal static string LocalizedText068() {
		return ResourceManager().GetString(CallerCheck.anw(1061136155), resourceCulture);
	}
	
	internal static string LocalizedText069() {
		return ResourceManager().GetString(CallerCheck.anw(1061136128), resourceCulture);
	}
	
	internal static string LocalizedText070() {
		return ResourceManager().GetString(CallerCheck.anw(1061136190), resourceCulture);
	}
	
	internal static string LocalizedText071() {
		return ResourceManager().GetString(CallerCheck.anw(1061136175), resourceCulture);
	}
	
	internal static string LocalizedText072() {
		return ResourceManager().GetString(CallerCheck.anw(1061136221), resourceCulture);
	}
	
	internal static string LocalizedText073() {
		return ResourceManager().GetString(CallerCheck.anw(1061136205), resourceCulture);
	}
	
	internal static string LocalizedText074() {
		return ResourceManager().GetString(CallerCheck.anw(1061136229), resourceCulture);
	}
	
	internal static string LocalizedText075() {
		return ResourceManager().GetString(CallerCheck.anw(1061136028), resourceCulture);
	}
	
	internal static string LocalizedText076() {
		return ResourceManager().GetString(CallerCheck.anw(1061136000), resourceCulture);
	}
	
	internal static string LocalizedText077() {
		return ResourceManager().GetString(CallerCheck.anw(1061136051), resourceCulture);
	}
	
	internal static string LocalizedText078() {
		return ResourceManager().GetString(CallerCheck.anw(1061136092), resourceCulture);
	}
	
	internal static string LocalizedText079() {
		return ResourceManager().GetString(CallerCheck.anw(1061136111), resourceCulture);
	}
	
	internal static string LocalizedText080() {
		return ResourceManager().GetString(CallerCheck.anw(1061135889), resourceCulture);
	}
	
	internal static string LocalizedText081() {
		return ResourceManager().GetString(CallerCheck.anw(1061135875), resourceCulture);
	}
	
	internal static string LocalizedText082() {
		return ResourceManager().GetString(CallerCheck.anw(1061135918), resourceCulture);
	}
	
	internal static string LocalizedText083() {
		return ResourceManager().GetString(CallerCheck.anw(1061135949), resourceCulture);
	}
	
	internal static string LocalizedText084() {
		return ResourceManager().GetString(CallerCheck.anw(1061135973), resourceCulture);
	}
	
	internal static string LocalizedText085() {
		return ResourceManager().GetString(CallerCheck.anw(1061135773), resourceCulture);
	}
	
	internal static string LocalizedText086() {
		return ResourceManager().GetString(CallerCheck.anw(1061135745), resourceCulture);
	}
	
	internal static string LocalizedText087() {
		return ResourceManager().GetString(CallerCheck.anw(1061135804), resourceCulture);
	}
	
	internal static string LocalizedText088() {
		return ResourceManager().GetString(CallerCheck.anw(1061135790), resourceCulture);
	}
	
	internal static string LocalizedText089() {
		return ResourceManager().GetString(CallerCheck.anw(1061135825), resourceCulture);
	}
	
	internal static string LocalizedText090() {
		return ResourceManager().GetString(CallerCheck.anw(1061135808), resourceCulture);
	}
	
	internal static string LocalizedText091() {
		return ResourceManager().GetString(CallerCheck.anw(1061135857), resourceCulture);
	}
	
	internal static string LocalizedText092() {
		return ResourceManager().GetString(CallerCheck.anw(1061135840), resourceCulture);
	}
	
	internal static string LocalizedText093() {
		return ResourceManager().GetString(CallerCheck.anw(1061135632), resourceCulture);
	}
	
	internal static string LocalizedText094() {
		return ResourceManager().GetString(CallerCheck.anw(1061135621), resourceCulture);
	}
	
	internal static string LocalizedText095() {
		return ResourceManager().GetString(CallerCheck.anw(1061135669), resourceCulture);
	}
	
	internal static string LocalizedText096() {
		return ResourceManager().GetString(CallerCheck.anw(1061135663), resourceCulture);
	}
	
	internal static string LocalizedText097() {
		return ResourceManager().GetString(CallerCheck.anw(1061135705), resourceCulture);
	}
	
	internal static string LocalizedText098() {
		return ResourceManager().GetString(CallerCheck.anw(1061135733), resourceCulture);
	}
	
	internal static string LocalizedText099() {
		return ResourceManager().GetString(CallerCheck.anw(1061135716), resourceCulture);
	}
	
	internal static string LocalizedText100() {
		return ResourceManager().GetString(CallerCheck.anw(1061135511), resourceCulture);
	}
	
	internal static string LocalizedText101() {
		return ResourceManager().GetString(CallerCheck.anw(1061135513), resourceCulture);
	}
	
	internal static string LocalizedText102() {
		return ResourceManager().GetString(CallerCheck.anw(1061135496), resourceCulture);
	}
	
	internal static string LocalizedText103() {
		return ResourceManager().GetString(CallerCheck.anw(1061135551), resourceCulture);
	}
	
	internal static string LocalizedText104() {
		return ResourceManager().GetString(CallerCheck.anw(1061135582), resourceCulture);
	}
	
	internal static string LocalizedText105() {
		return ResourceManager().GetString(CallerCheck.anw(1061135603), resourceCulture);
	}
	
	internal static string LocalizedText106() {
		return ResourceManager().GetString(CallerCheck.anw(1061135586), resourceCulture);
	}
	
	internal static string LocalizedText107() {
		return ResourceManager().GetString(CallerCheck.anw(1061135369), resourceCulture);
	}
	
	internal static string LocalizedText108() {
		return ResourceManager().GetString(CallerCheck.anw(1061135393), resourceCulture);
	}
	
	internal static string LocalizedText109() {
		return ResourceManager().GetString(CallerCheck.anw(1061135448), resourceCulture);
	}
	
	internal static string LocalizedText110() {
		return ResourceManager().GetString(CallerCheck.anw(1061135432), resourceCulture);
	}
	
	internal static string LocalizedText111() {
		return ResourceManager().GetString(CallerCheck.anw(1061135482), resourceCulture);
	}
	
	internal static string LocalizedText112() {
		return ResourceManager().GetString(CallerCheck.anw(1061135465), resourceCulture);
	}
	
	internal static string LocalizedText113() {
		return ResourceManager().GetString(CallerCheck.anw(1061141401), resourceCulture);
	}
	
	internal static string LocalizedText114() {
		return ResourceManager().GetString(CallerCheck.anw(1061141434), resourceCulture);
	}
	
	internal static string LocalizedText115() {
		return ResourceManager().GetString(CallerCheck.anw(1061141422), resourceCulture);
	}
	
	internal static string LocalizedText116() {
		return ResourceManager().GetString(CallerCheck.anw(1061141465), resourceCulture);
	}
	
	internal static string LocalizedText117() {
		return ResourceManager().GetString(CallerCheck.anw(1061141495), resourceCulture);
	}
	
	internal static string LocalizedText118() {
		return ResourceManager().GetString(CallerCheck.anw(1061141487), resourceCulture);
	}
	
	internal static string LocalizedText119() {
		return ResourceManager().GetString(CallerCheck.anw(1061141273), resourceCulture);
	}
	
	internal static string LocalizedText120() {
		return ResourceManager().GetString(CallerCheck.anw(1061141301), resourceCulture);
	}
	
	internal static string LocalizedText121() {
		return ResourceManager().GetString(CallerCheck.anw(1061141282), resourceCulture);
	}
	
	internal static string LocalizedText122() {
		return ResourceManager().GetString(CallerCheck.anw(1061141343), resourceCulture);
	}
	
	internal static string LocalizedText123() {
		return ResourceManager().GetString(CallerCheck.anw(1061141314), resourceCulture);
	}
	
	internal static string LocalizedText124() {
		return ResourceManager().GetString(CallerCheck.anw(1061141367), resourceCulture);
	}
	
	internal static string LocalizedText125() {
		return ResourceManager().GetString(CallerCheck.anw(1061141370), resourceCulture);
	}
	
	internal static string LocalizedText126() {
		return ResourceManager().GetString(CallerCheck.anw(1061141353), resourceCulture);
	}
	
	internal static string LocalizedText127() {
		return ResourceManager().GetString(CallerCheck.anw(1061141199), resourceCulture);
	}
	
	internal static string LocalizedText128() {
		return ResourceManager().GetString(CallerCheck.anw(1061141247), resourceCulture);
	}
	
	internal static string LocalizedText129() {
		return ResourceManager().GetString(CallerCheck.anw(1061141231), resourceCulture);
	}
	
	internal static string LocalizedText130() {
		return ResourceManager().GetString(CallerCheck.anw(1061141009), resourceCulture);
	}
	
	internal static string LocalizedText131() {
		return ResourceManager().GetString(CallerCheck.anw(1061141042), resourceCulture);
	}
	
	internal static string LocalizedText132() {
		return ResourceManager().GetString(CallerCheck.anw(1061141027), resourceCulture);
	}
	
	internal static string LocalizedText133() {
		return ResourceManager().GetString(CallerCheck.anw(1061141074), resourceCulture);
	}
	
	internal static string LocalizedText134() {
		return ResourceManager().GetString(CallerCheck.anw(1061141067), resourceCulture);
	}
	
	internal static string LocalizedText135() {
		return ResourceManager().GetString(CallerCheck.anw(1061141112), resourceCulture);
	}
	
	internal static string LocalizedText136() {
		return ResourceManager().GetString(CallerCheck.anw(1061140887), resourceCulture);
	}
	
	internal static string LocalizedText137() {
		return ResourceManager().GetString(CallerCheck.anw(1061140888), resourceCulture);
	}
	
	internal static string LocalizedText138() {
		return ResourceManager().GetString(CallerCheck.anw(1061140914), resourceCulture);
	}
	
	internal static string LocalizedText139() {
		return ResourceManager().GetString(CallerCheck.anw(1061140911), resourceCulture);
	}
	
	internal static string LocalizedText140() {
		return ResourceManager().GetString(CallerCheck.anw(1061140944), resourceCulture);
	}
	
	internal static string LocalizedText141() {
		return ResourceManager().GetString(CallerCheck.anw(1061140932), resourceCulture);
	}
	
	internal static string LocalizedText142() {
		return ResourceManager().GetString(CallerCheck.anw(1061140939), resourceCulture);
	}
	
	internal static string LocalizedText143() {
		return ResourceManager().GetString(CallerCheck.anw(1061140986), resourceCulture);
	}
	
	internal static string LocalizedText144() {
		return ResourceManager().GetString(CallerCheck.anw(1061140973), resourceCulture);
	}
	
	internal static string LocalizedText145() {
		return ResourceManager().GetString(CallerCheck.anw(1061140761), resourceCulture);
	}
	
	internal static string LocalizedText146() {
		return ResourceManager().GetString(CallerCheck.anw(1061140790), resourceCulture);
	}
	
	internal static string LocalizedText147() {
		return ResourceManager().GetString(CallerCheck.anw(1061140778), resourceCulture);
	}
	
	internal static string LocalizedText148() {
		return ResourceManager().GetString(CallerCheck.anw(1061140817), resourceCulture);
	}
	
	internal static string LocalizedText149() {
		return ResourceManager().GetString(CallerCheck.anw(1061140732), resourceCulture);
	}
	
	internal static string LocalizedText150() {
		return ResourceManager().GetString(CallerCheck.anw(1061140715), resourceCulture);
	}
	
	internal static string LocalizedText151() {
		return ResourceManager().GetString(CallerCheck.anw(1061140485), resourceCulture);
	}
	
	internal static string LocalizedText152() {
		return ResourceManager().GetString(CallerCheck.anw(1061140528), resourceCulture);
	}
	
	internal static string LocalizedText153() {
		return ResourceManager().GetString(CallerCheck.anw(1061140526), resourceCulture);
	}
	
	internal static string LocalizedText154() {
		return ResourceManager().GetString(CallerCheck.anw(1061140575), resourceCulture);
	}
	
	internal static string LocalizedText155() {
		return ResourceManager().GetString(CallerCheck.anw(1061140607), resourceCulture);
	}
	
	internal static string LocalizedText156() {
		return ResourceManager().GetString(CallerCheck.anw(1061140587), resourceCulture);
	}
	
	internal static string LocalizedText157() {
		return ResourceManager().GetString(CallerCheck.anw(1061142405), resourceCulture);
	}
	
	internal static string LocalizedText158() {
		return ResourceManager().GetString(CallerCheck.anw(1061142451), resourceCulture);
	}
	
	internal static string LocalizedText159() {
		return ResourceManager().GetString(CallerCheck.anw(1061142484), resourceCulture);
	}
	
	internal static string LocalizedText160() {
		return ResourceManager().GetString(CallerCheck.anw(1061142489), resourceCulture);
	}
	
	internal static string LocalizedText161() {
		return ResourceManager().GetString(CallerCheck.anw(1061142464), resourceCulture);
	}
	
	internal static string LocalizedText162() {
		return ResourceManager().GetString(CallerCheck.anw(1061142524), resourceCulture);
	}
	
	internal static string LocalizedText163() {
		return ResourceManager().GetString(CallerCheck.anw(1061142293), resourceCulture);
	}
	
	internal static string LocalizedText164() {
		return ResourceManager().GetString(CallerCheck.anw(1061142277), resourceCulture);
	}
	
	internal static string LocalizedText165() {
		return ResourceManager().GetString(CallerCheck.anw(1061142335), resourceCulture);
	}
	
	internal static string LocalizedText166() {
		return ResourceManager().GetString(CallerCheck.anw(1061142304), resourceCulture);
	}
	
	internal static string LocalizedText167() {
		return ResourceManager().GetString(CallerCheck.anw(1061142387), resourceCulture);
	}
	
	internal static string LocalizedText168() {
		return ResourceManager().GetString(CallerCheck.anw(1061142380), resourceCulture);
	}
	
	internal static string LocalizedText169() {
		return ResourceManager().GetString(CallerCheck.anw(1061142160), resourceCulture);
	}
	
	internal static string LocalizedText170() {
		return ResourceManager().GetString(CallerCheck.anw(1061142231), resourceCulture);
	}
	
	internal static string LocalizedText171() {
		return ResourceManager().GetString(CallerCheck.anw(1061142019), resourceCulture);
	}
	
	internal static string LocalizedText172() {
		return ResourceManager().GetString(CallerCheck.anw(1061142052), resourceCulture);
	}
	
	internal static string LocalizedText173() {
		return ResourceManager().GetString(CallerCheck.anw(1061142085), resourceCulture);
	}
	
	internal static string LocalizedText174() {
		return ResourceManager().GetString(CallerCheck.anw(1061142142), resourceCulture);
	}
	
	internal static string LocalizedText175() {
		return ResourceManager().GetString(CallerCheck.anw(1061142121), resourceCulture);
	}
	
	internal static string LocalizedText176() {
		return ResourceManager().GetString(CallerCheck.anw(1061145542), resourceCulture);
	}
	
	internal static string LocalizedText177() {
		return ResourceManager().GetString(CallerCheck.anw(1061141913), resourceCulture);
	}
	
	internal static string LocalizedText178() {
		return ResourceManager().GetString(CallerCheck.anw(1061141944), resourceCulture);
	}
	
	internal static string LocalizedText179() {
		return ResourceManager().GetString(CallerCheck.anw(1061141982), resourceCulture);
	}
	
	internal static string LocalizedText180() {
		return ResourceManager().GetString(CallerCheck.anw(1061142005), resourceCulture);
	}
	
	internal static string LocalizedText181() {
		return ResourceManager().GetString(CallerCheck.anw(1061142008), resourceCulture);
	}
	
	internal static string LocalizedText182() {
		return ResourceManager().GetString(CallerCheck.anw(1061141791), resourceCulture);
	}
	
	internal static string LocalizedText183() {
		return ResourceManager().GetString(CallerCheck.anw(1061141769), resourceCulture);
	}
	
	internal static string LocalizedText184() {
		return ResourceManager().GetString(CallerCheck.anw(1061141816), resourceCulture);
	}
	
	internal static string LocalizedText185() {
		return ResourceManager().GetString(CallerCheck.anw(1061141801), resourceCulture);
	}
	
	internal static string LocalizedText186() {
		return ResourceManager().GetString(CallerCheck.anw(1061141837), resourceCulture);
	}
	
	internal static string LocalizedText187() {
		return ResourceManager().GetString(CallerCheck.anw(1061141868), resourceCulture);
	}
	
	internal static string LocalizedText188() {
		return ResourceManager().GetString(CallerCheck.anw(1061141642), resourceCulture);
	}
	
	internal static string LocalizedText189() {
		return ResourceManager().GetString(CallerCheck.anw(1061141714), resourceCulture);
	}
	
	internal static string LocalizedText190() {
		return ResourceManager().GetString(CallerCheck.anw(1061141696), resourceCulture);
	}
	
	internal static string LocalizedText191() {
		return ResourceManager().GetString(CallerCheck.anw(1061141746), resourceCulture);
	}
	
	internal static string LocalizedText192() {
		return ResourceManager().GetString(CallerCheck.anw(1061141728), resourceCulture);
	}
	
	internal static string LocalizedText193() {
		return ResourceManager().GetString(CallerCheck.anw(1061141523), resourceCulture);
	}
	
	internal static string LocalizedText194() {
		return ResourceManager().GetString(CallerCheck.anw(1061141504), resourceCulture);
	}
	
	internal static string LocalizedText195() {
		return ResourceManager().GetString(CallerCheck.anw(1061141551), resourceCulture);
	}
	
	internal static string LocalizedText196() {
		return ResourceManager().GetString(CallerCheck.anw(1061141574), resourceCulture);
	}
	
	internal static string LocalizedText197() {
		return ResourceManager().GetString(CallerCheck.anw(1061141616), resourceCulture);
	}
	
	internal static string LocalizedText198() {
		return ResourceManager().GetString(CallerCheck.anw(1061141611), resourceCulture);
	}
	
	internal static string LocalizedText199() {
		return ResourceManager().GetString(CallerCheck.anw(1061139335), resourceCulture);
	}
	
	internal static string LocalizedText200() {
		return ResourceManager().GetString(CallerCheck.anw(1061139382), resourceCulture);
	}
	
	internal static string LocalizedText201() {
		return ResourceManager().GetString(CallerCheck.anw(1061139387), resourceCulture);
	}
	
	internal static string LocalizedText202() {
		return ResourceManager().GetString(CallerCheck.anw(1061139370), resourceCulture);
	}
	
	internal static string LocalizedText203() {
		return ResourceManager().GetString(CallerCheck.anw(1061139422), resourceCulture);
	}
	
	internal static string LocalizedText204() {
		return ResourceManager().GetString(CallerCheck.anw(1061139393), resourceCulture);
	}
	
	internal static string LocalizedText205() {
		return ResourceManager().GetString(CallerCheck.anw(1061139445), resourceCulture);
	}
	
	internal static string LocalizedText206() {
		return ResourceManager().GetString(CallerCheck.anw(1061139437), resourceCulture);
	}
	
	internal static string LocalizedText207() {
		return ResourceManager().GetString(CallerCheck.anw(1061139214), resourceCulture);
	}
	
	internal static string LocalizedText208() {
		return ResourceManager().GetString(CallerCheck.anw(1061139245), resourceCulture);
	}
	
	internal static string LocalizedText209() {
		return ResourceManager().GetString(CallerCheck.anw(1061139264), resourceCulture);
	}
	
	internal static string LocalizedText210() {
		return ResourceManager().GetString(CallerCheck.anw(1061139313), resourceCulture);
	}
	
	internal static string LocalizedText211() {
		return ResourceManager().GetString(CallerCheck.anw(1061139311), resourceCulture);
	}
	
	internal static string LocalizedText212() {
		return ResourceManager().GetString(CallerCheck.anw(1061139107), resourceCulture);
	}
	
	internal static string LocalizedText213() {
		return ResourceManager().GetString(CallerCheck.anw(1061139157), resourceCulture);
	}
	
	internal static string LocalizedText214() {
		return ResourceManager().GetString(CallerCheck.anw(1061139194), resourceCulture);
	}
	
	internal static string LocalizedText215() {
		return ResourceManager().GetString(CallerCheck.anw(1061138963), resourceCulture);
	}
	
	internal static string LocalizedText216() {
		return ResourceManager().GetString(CallerCheck.anw(1061138994), resourceCulture);
	}
	
	internal static string LocalizedText217() {
		return ResourceManager().GetString(CallerCheck.anw(1061138982), resourceCulture);
	}
	
	internal static string LocalizedText218() {
		return ResourceManager().GetString(CallerCheck.anw(1061139038), resourceCulture);
	}
	
	internal static string LocalizedText219() {
		return ResourceManager().GetString(CallerCheck.anw(1061139060), resourceCulture);
	}
	
	internal static string LocalizedText220() {
		return ResourceManager().GetString(CallerCheck.anw(1061139040), resourceCulture);
	}
	
	internal static string LocalizedText221() {
		return ResourceManager().GetString(CallerCheck.anw(1061138830), resourceCulture);
	}
	
	internal static string LocalizedText222() {
		return ResourceManager().GetString(CallerCheck.anw(1061138862), resourceCulture);
	}
	
	internal static string LocalizedText223() {
		return ResourceManager().GetString(CallerCheck.anw(1061138881), resourceCulture);
	}
	
	internal static string LocalizedText224() {
		return ResourceManager().GetString(CallerCheck.anw(1061138943), resourceCulture);
	}
	
	internal static string LocalizedText225() {
		return ResourceManager().GetString(CallerCheck.anw(1061138711), resourceCulture);
	}
	
	internal static string LocalizedText226() {
		return ResourceManager().GetString(CallerCheck.anw(1061138688), resourceCulture);
	}
	
	internal static string LocalizedText227() {
		return ResourceManager().GetString(CallerCheck.anw(1061138749), resourceCulture);
	}
	
	internal static string LocalizedText228() {
		return ResourceManager().GetString(CallerCheck.anw(1061138722), resourceCulture);
	}
	
	internal static string LocalizedText229() {
		return ResourceManager().GetString(CallerCheck.anw(1061138797), resourceCulture);
	}
	
	internal static string LocalizedText230() {
		return ResourceManager().GetString(CallerCheck.anw(1061138606), resourceCulture);
	}
	
	internal static string LocalizedText231() {
		return ResourceManager().GetString(CallerCheck.anw(1061138657), resourceCulture);
	}
	
	internal static string LocalizedText232() {
		return ResourceManager().GetString(CallerCheck.anw(1061138445), resourceCulture);
	}
	
	internal static string LocalizedText233() {
		return ResourceManager().GetString(CallerCheck.anw(1061145588), resourceCulture);
	}
	
	internal static string LocalizedText234() {
		return ResourceManager().GetString(CallerCheck.anw(1061145361), resourceCulture);
	}
	
	internal static string LocalizedText235() {
		return ResourceManager().GetString(CallerCheck.anw(1061138547), resourceCulture);
	}
	
	internal static string LocalizedText236() {
		return ResourceManager().GetString(CallerCheck.anw(1061138542), resourceCulture);
	}
	
	internal static string LocalizedText237() {
		return ResourceManager().GetString(CallerCheck.anw(1061140370), resourceCulture);
	}
	
	internal static string LocalizedText238() {
		return ResourceManager().GetString(CallerCheck.anw(1061140376), resourceCulture);
	}
	
	internal static string LocalizedText239() {
		return ResourceManager().GetString(CallerCheck.anw(1061140364), resourceCulture);
	}
	
	internal static string LocalizedText240() {
		return ResourceManager().GetString(CallerCheck.anw(1061140399), resourceCulture);
	}
	
	internal static string LocalizedText241() {
		return ResourceManager().GetString(CallerCheck.anw(1061140425), resourceCulture);
	}
	
	internal static string LocalizedText242() {
		return ResourceManager().GetString(CallerCheck.anw(1061140310), resourceCulture);
	}
	
	internal static string LocalizedText243() {
		return ResourceManager().GetString(CallerCheck.anw(1061140349), resourceCulture);
	}
	
	internal static string LocalizedText244() {
		return ResourceManager().GetString(CallerCheck.anw(1061140116), resourceCulture);
	}
	
	internal static string LocalizedText245() {
		return ResourceManager().GetString(CallerCheck.anw(1061140103), resourceCulture);
	}
	
	internal static string LocalizedText246() {
		return ResourceManager().GetString(CallerCheck.anw(1061140158), resourceCulture);
	}
	
	internal static string LocalizedText247() {
		return ResourceManager().GetString(CallerCheck.anw(1061140163), resourceCulture);
	}
	
	internal static string LocalizedText248() {
		return ResourceManager().GetString(CallerCheck.anw(1061139991), resourceCulture);
	}
	
	internal static string LocalizedText249() {
		return ResourceManager().GetString(CallerCheck.anw(1061139992), resourceCulture);
	}
	
	internal static string LocalizedText250() {
		return ResourceManager().GetString(CallerCheck.anw(1061140030), resourceCulture);
	}
	
	internal static string LocalizedText251() {
		return ResourceManager().GetString(CallerCheck.anw(1061140039), resourceCulture);
	}
	
	internal static string LocalizedText252() {
		return ResourceManager().GetString(CallerCheck.anw(1061140071), resourceCulture);
	}
	
	internal static string LocalizedText253() {
		return ResourceManager().GetString(CallerCheck.anw(1061140072), resourceCulture);
	}
	
	internal static string LocalizedText254() {
		return ResourceManager().GetString(CallerCheck.anw(1061139870), resourceCulture);
	}
	
	internal static string LocalizedText255() {
		return ResourceManager().GetString(CallerCheck.anw(1061139889), resourceCulture);
	}
	
	internal static string LocalizedText256() {
		return ResourceManager().GetString(CallerCheck.anw(1061139947), resourceCulture);
	}
	
	internal static string LocalizedText257() {
		return ResourceManager().GetString(CallerCheck.anw(1061139796), resourceCulture);
	}
	
	internal static string LocalizedText258() {
		return ResourceManager().GetString(CallerCheck.anw(1061139592), resourceCulture);
	}
	
	internal static string LocalizedText259() {
		return ResourceManager().GetString(CallerCheck.anw(1061139617), resourceCulture);
	}
	
	internal static string LocalizedText260() {
		return ResourceManager().GetString(CallerCheck.anw(1061139654), resourceCulture);
	}
	
	internal static string LocalizedText261() {
		return ResourceManager().GetString(CallerCheck.anw(1061139485), resourceCulture);
	}
	
	internal static string LocalizedText262() {
		return ResourceManager().GetString(CallerCheck.anw(1061139517), resourceCulture);
	}
	
	internal static string LocalizedText263() {
		return ResourceManager().GetString(CallerCheck.anw(1061139538), resourceCulture);
	}
	
	internal static string LocalizedText264() {
		return ResourceManager().GetString(CallerCheck.anw(1061145495), resourceCulture);
	}
	
	internal static string LocalizedText265() {
		return ResourceManager().GetString(CallerCheck.anw(1061145480), resourceCulture);
	}
}
