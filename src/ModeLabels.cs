/*
 * Converts mode indexes to and from labels, holds a table of fixed descriptor values, and reports
 * reading progress to a remote book service. ModeLabels maps the indexes 0, 1 and 2 to the strings
 * that CallerCheck.GetString returns for three fixed keys. Unknown values in either direction
 * collapse to index 0 and its string. DescriptorTable holds readonly TaggedValue fields that its
 * constructor fills from integer literals, plus a mutable ready flag read and written through two
 * IsReady overloads. ReadingProgressService forwards a page request to the IMyBookService from
 * ServiceLocator.GetConfigApi and turns the server's status, or a JSON parsing error, into a
 * FluentResults Result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Newtonsoft.Json;

/// <summary>
/// ModeLabels is static and has no fields, so both methods are plain lookups apart from whatever
/// CallerCheck.GetString does. The same three keys appear in both methods and must be kept in step,
/// because FromLabel can only recognise the strings that ToLabel produces.
/// </summary>
public static class ModeLabels
{
    /// <summary>
    /// Returns the label for a mode index by asking CallerCheck.GetString for the string tied to
    /// one fixed key per case. Indexes 0, 1 and 2 each have their own key. Negative numbers and
    /// anything above 2 take the default branch, which uses the same key as case 0, so ToLabel(7)
    /// and ToLabel(-1) both return the same string as ToLabel(0). The string is fetched again on
    /// every call and is not cached.
    /// </summary>
    public static string ToLabel(int _choice)
    {
        switch (_choice)
        {
        case 0:
            // Case 0 and the default branch share this key, which is what makes an unknown index
            // read back as 0 after a trip through FromLabel.
            return CallerCheck.GetString(1061135107);
        case 1:
            return CallerCheck.GetString(1061142387);
        case 2:
            return CallerCheck.GetString(1061135973);
        default:
            return CallerCheck.GetString(1061135107);
        }
    }

    /// <summary>
    /// Acts as the inverse of ToLabel: it compares the input with the three labels in the order 0,
    /// 1, 2 and returns the index of the first one that is equal. The comparison uses string ==,
    /// which is ordinal and case-sensitive, so a label that differs in casing or has extra spaces
    /// is not recognised. Any input that matches nothing ends in 0, so callers cannot tell a bad
    /// label from mode 0.
    /// </summary>
    public static int FromLabel(string _string)
    {
        // Each comparison calls GetString afresh, so recognising mode 2 costs three GetString
        // calls, and an input that matches nothing also costs three.
        bool flag = _string == CallerCheck.GetString(1061135107);
        int result;
        if (flag)
        {
            result = 0;
        }
        else{
            // This check runs only after the mode 0 comparison fails. If two keys ever returned
            // the same string, the earlier index would win and the later one could never be read
            // back.
            bool flag2 = _string == CallerCheck.GetString(1061142387);
            if (flag2)
            {
                result = 1;
            }
            else{
                bool flag3 = _string == CallerCheck.GetString(1061135973);
                if (flag3)
                {
                    result = 2;
                }
                else{
                    // This fallback mirrors the default branch of ToLabel, so passing any int
                    // through ToLabel and then FromLabel yields a value in 0..2. Given three
                    // distinct labels, 0, 1 and 2 come back unchanged, and every other int comes
                    // back as 0.
                    result = 0;
                }
            }
        }
        return result;
    }
}

/// <summary>
/// A sealed holder of public readonly TaggedValue fields named Descriptor001 to Descriptor215, plus
/// one private flag. Because the fields are readonly, only the constructor can assign them. Once an
/// instance exists its descriptors cannot be replaced, and a descriptor added here must also be set
/// in the constructor or it keeps its type's default value. Nothing in the class reads the
/// descriptors itself; other code reaches them by field name.
/// </summary>
internal sealed class DescriptorTable
{
    /// <summary>
    /// The number in each field name is only part of the name. The constructor assigns the fields
    /// in a different order, so to find a descriptor's values, search the constructor for its name
    /// rather than counting.
    /// </summary>
    public readonly TaggedValue Descriptor001;
    public readonly TaggedValue Descriptor002;
    public readonly TaggedValue Descriptor003;
    public readonly TaggedValue Descriptor004;
    public readonly TaggedValue Descriptor005;
    public readonly TaggedValue Descriptor006;
    public readonly TaggedValue Descriptor007;
    public readonly TaggedValue Descriptor008;
    public readonly TaggedValue Descriptor009;
    public readonly TaggedValue Descriptor010;
    public readonly TaggedValue Descriptor011;
    public readonly TaggedValue Descriptor012;
    public readonly TaggedValue Descriptor013;
    public readonly TaggedValue Descriptor014;
    public readonly TaggedValue Descriptor015;
    public readonly TaggedValue Descriptor016;
    public readonly TaggedValue Descriptor017;
    public readonly TaggedValue Descriptor018;
    public readonly TaggedValue Descriptor019;
    public readonly TaggedValue Descriptor020;
    public readonly TaggedValue Descriptor021;
    public readonly TaggedValue Descriptor022;
    public readonly TaggedValue Descriptor023;
    public readonly TaggedValue Descriptor024;
    public readonly TaggedValue Descriptor025;
    public readonly TaggedValue Descriptor026;
    public readonly TaggedValue Descriptor027;
    public readonly TaggedValue Descriptor028;
    public readonly TaggedValue Descriptor029;
    public readonly TaggedValue Descriptor030;
    public readonly TaggedValue Descriptor031;
    public readonly TaggedValue Descriptor032;
    public readonly TaggedValue Descriptor033;
    public readonly TaggedValue Descriptor034;
    public readonly TaggedValue Descriptor035;
    public readonly TaggedValue Descriptor036;
    public readonly TaggedValue Descriptor037;
    public readonly TaggedValue Descriptor038;
    public readonly TaggedValue Descriptor039;
    public readonly TaggedValue Descriptor040;
    public readonly TaggedValue Descriptor041;
    public readonly TaggedValue Descriptor042;
    public readonly TaggedValue Descriptor043;
    public readonly TaggedValue Descriptor044;
    public readonly TaggedValue Descriptor045;
    public readonly TaggedValue Descriptor046;
    public readonly TaggedValue Descriptor047;
    public readonly TaggedValue Descriptor048;
    public readonly TaggedValue Descriptor049;
    public readonly TaggedValue Descriptor050;
    public readonly TaggedValue Descriptor051;
    /// <summary>
    /// m_isReady is declared among the descriptor fields but has nothing to do with them. It is the
    /// only field in the class that can change after construction. The constructor does not set it,
    /// so it starts as false, the default for bool, and a new table reports not ready until a
    /// caller passes true to IsReady(bool). Reads and writes are not synchronized, so threads that
    /// share one table must order their own access.
    /// </summary>
    private bool m_isReady;
    public readonly TaggedValue Descriptor052;
    public readonly TaggedValue Descriptor053;
    public readonly TaggedValue Descriptor054;
    public readonly TaggedValue Descriptor055;
    public readonly TaggedValue Descriptor056;
    public readonly TaggedValue Descriptor057;
    public readonly TaggedValue Descriptor058;
    public readonly TaggedValue Descriptor059;
    public readonly TaggedValue Descriptor060;
    public readonly TaggedValue Descriptor061;
    public readonly TaggedValue Descriptor062;
    public readonly TaggedValue Descriptor063;
    public readonly TaggedValue Descriptor064;
    public readonly TaggedValue Descriptor065;
    public readonly TaggedValue Descriptor066;
    public readonly TaggedValue Descriptor067;
    public readonly TaggedValue Descriptor068;
    public readonly TaggedValue Descriptor069;
    public readonly TaggedValue Descriptor070;
    public readonly TaggedValue Descriptor071;
    public readonly TaggedValue Descriptor072;
    public readonly TaggedValue Descriptor073;
    public readonly TaggedValue Descriptor074;
    public readonly TaggedValue Descriptor075;
    public readonly TaggedValue Descriptor076;
    public readonly TaggedValue Descriptor077;
    public readonly TaggedValue Descriptor078;
    public readonly TaggedValue Descriptor079;
    public readonly TaggedValue Descriptor080;
    public readonly TaggedValue Descriptor081;
    public readonly TaggedValue Descriptor082;
    public readonly TaggedValue Descriptor083;
    public readonly TaggedValue Descriptor084;
    public readonly TaggedValue Descriptor085;
    public readonly TaggedValue Descriptor086;
    public readonly TaggedValue Descriptor087;
    public readonly TaggedValue Descriptor088;
    public readonly TaggedValue Descriptor089;
    public readonly TaggedValue Descriptor090;
    public readonly TaggedValue Descriptor091;
    public readonly TaggedValue Descriptor092;
    public readonly TaggedValue Descriptor093;
    public readonly TaggedValue Descriptor094;
    public readonly TaggedValue Descriptor095;
    public readonly TaggedValue Descriptor096;
    public readonly TaggedValue Descriptor097;
    public readonly TaggedValue Descriptor098;
    public readonly TaggedValue Descriptor099;
    public readonly TaggedValue Descriptor100;
    public readonly TaggedValue Descriptor101;
    public readonly TaggedValue Descriptor102;
    public readonly TaggedValue Descriptor103;
    public readonly TaggedValue Descriptor104;
    public readonly TaggedValue Descriptor105;
    public readonly TaggedValue Descriptor106;
    public readonly TaggedValue Descriptor107;
    public readonly TaggedValue Descriptor108;
    public readonly TaggedValue Descriptor109;
    public readonly TaggedValue Descriptor110;
    public readonly TaggedValue Descriptor111;
    public readonly TaggedValue Descriptor112;
    public readonly TaggedValue Descriptor113;
    public readonly TaggedValue Descriptor114;
    public readonly TaggedValue Descriptor115;
    public readonly TaggedValue Descriptor116;
    public readonly TaggedValue Descriptor117;
    public readonly TaggedValue Descriptor118;
    public readonly TaggedValue Descriptor119;
    public readonly TaggedValue Descriptor120;
    public readonly TaggedValue Descriptor121;
    public readonly TaggedValue Descriptor122;
    public readonly TaggedValue Descriptor123;
    public readonly TaggedValue Descriptor124;
    public readonly TaggedValue Descriptor125;
    public readonly TaggedValue Descriptor126;
    public readonly TaggedValue Descriptor127;
    public readonly TaggedValue Descriptor128;
    public readonly TaggedValue Descriptor129;
    public readonly TaggedValue Descriptor130;
    public readonly TaggedValue Descriptor131;
    public readonly TaggedValue Descriptor132;
    public readonly TaggedValue Descriptor133;
    public readonly TaggedValue Descriptor134;
    public readonly TaggedValue Descriptor135;
    public readonly TaggedValue Descriptor136;
    public readonly TaggedValue Descriptor137;
    public readonly TaggedValue Descriptor138;
    public readonly TaggedValue Descriptor139;
    public readonly TaggedValue Descriptor140;
    public readonly TaggedValue Descriptor141;
    public readonly TaggedValue Descriptor142;
    public readonly TaggedValue Descriptor143;
    public readonly TaggedValue Descriptor144;
    public readonly TaggedValue Descriptor145;
    public readonly TaggedValue Descriptor146;
    public readonly TaggedValue Descriptor147;
    public readonly TaggedValue Descriptor148;
    public readonly TaggedValue Descriptor149;
    public readonly TaggedValue Descriptor150;
    public readonly TaggedValue Descriptor151;
    public readonly TaggedValue Descriptor152;
    public readonly TaggedValue Descriptor153;
    public readonly TaggedValue Descriptor154;
    public readonly TaggedValue Descriptor155;
    public readonly TaggedValue Descriptor156;
    public readonly TaggedValue Descriptor157;
    public readonly TaggedValue Descriptor158;
    public readonly TaggedValue Descriptor159;
    public readonly TaggedValue Descriptor160;
    public readonly TaggedValue Descriptor161;
    public readonly TaggedValue Descriptor162;
    public readonly TaggedValue Descriptor163;
    public readonly TaggedValue Descriptor164;
    public readonly TaggedValue Descriptor165;
    public readonly TaggedValue Descriptor166;
    public readonly TaggedValue Descriptor167;
    public readonly TaggedValue Descriptor168;
    public readonly TaggedValue Descriptor169;
    public readonly TaggedValue Descriptor170;
    public readonly TaggedValue Descriptor171;
    public readonly TaggedValue Descriptor172;
    public readonly TaggedValue Descriptor173;
    public readonly TaggedValue Descriptor174;
    public readonly TaggedValue Descriptor175;
    public readonly TaggedValue Descriptor176;
    public readonly TaggedValue Descriptor177;
    public readonly TaggedValue Descriptor178;
    public readonly TaggedValue Descriptor179;
    public readonly TaggedValue Descriptor180;
    public readonly TaggedValue Descriptor181;
    public readonly TaggedValue Descriptor182;
    public readonly TaggedValue Descriptor183;
    public readonly TaggedValue Descriptor184;
    public readonly TaggedValue Descriptor185;
    public readonly TaggedValue Descriptor186;
    public readonly TaggedValue Descriptor187;
    public readonly TaggedValue Descriptor188;
    public readonly TaggedValue Descriptor189;
    public readonly TaggedValue Descriptor190;
    public readonly TaggedValue Descriptor191;
    public readonly TaggedValue Descriptor192;
    public readonly TaggedValue Descriptor193;
    public readonly TaggedValue Descriptor194;
    public readonly TaggedValue Descriptor195;
    public readonly TaggedValue Descriptor196;
    public readonly TaggedValue Descriptor197;
    public readonly TaggedValue Descriptor198;
    public readonly TaggedValue Descriptor199;
    public readonly TaggedValue Descriptor200;
    public readonly TaggedValue Descriptor201;
    public readonly TaggedValue Descriptor202;
    public readonly TaggedValue Descriptor203;
    public readonly TaggedValue Descriptor204;
    public readonly TaggedValue Descriptor205;
    public readonly TaggedValue Descriptor206;
    public readonly TaggedValue Descriptor207;
    public readonly TaggedValue Descriptor208;
    public readonly TaggedValue Descriptor209;
    public readonly TaggedValue Descriptor210;
    public readonly TaggedValue Descriptor211;
    public readonly TaggedValue Descriptor212;
    public readonly TaggedValue Descriptor213;
    public readonly TaggedValue Descriptor214;
    public readonly TaggedValue Descriptor215;

    /// <summary>
    /// Builds the descriptors from pairs of integer literals. The first value of each pair can be
    /// any signed 32-bit number, including negatives, and the second values seen here run from 0 to
    /// 12. The statements follow no order of field names. Because the fields are readonly, this
    /// constructor is the one place where a descriptor's values can be changed.
    /// </summary>
    public DescriptorTable()
    {
        this.Descriptor041 = new TaggedValue(-1434450395, 1);
        this.Descriptor083 = new TaggedValue(1517323985, 2);
        this.Descriptor206 = new TaggedValue(-1596641517, 11);
        this.Descriptor063 = new TaggedValue(686862825, 11);
        this.Descriptor046 = new TaggedValue(770790331, 11);
        this.Descriptor005 = new TaggedValue(1404650129, 11);
        this.Descriptor140 = new TaggedValue(-1648674668, 12);
        this.Descriptor108 = new TaggedValue(-1206109969, 11);
        this.Descriptor169 = new TaggedValue(-588589768, 11);
        this.Descriptor086 = new TaggedValue(1407236583, 11);
        this.Descriptor118 = new TaggedValue(1254089477, 11);
        this.Descriptor012 = new TaggedValue(-1337461363, 11);
        this.Descriptor188 = new TaggedValue(-1872212560, 11);
        this.Descriptor164 = new TaggedValue(-468071093, 11);
        this.Descriptor106 = new TaggedValue(1298817948, 11);
        this.Descriptor165 = new TaggedValue(-714596054, 2);
        this.Descriptor102 = new TaggedValue(-447535758, 11);
        this.Descriptor124 = new TaggedValue(1391799636, 11);
        this.Descriptor163 = new TaggedValue(1721665698, 11);
        this.Descriptor029 = new TaggedValue(-1053931133, 11);
        this.Descriptor125 = new TaggedValue(90819075, 2);
        this.Descriptor098 = new TaggedValue(1416337115, 11);
        this.Descriptor035 = new TaggedValue(36256824, 2);
        this.Descriptor173 = new TaggedValue(1543019867, 11);
        this.Descriptor151 = new TaggedValue(-686268835, 11);
        this.Descriptor040 = new TaggedValue(-862070223, 1);
        this.Descriptor181 = new TaggedValue(1210784475, 11);
        this.Descriptor157 = new TaggedValue(-1441047369, 11);
        this.Descriptor004 = new TaggedValue(1657810905, 11);
        this.Descriptor049 = new TaggedValue(-1389632132, 11);
        this.Descriptor205 = new TaggedValue(-344780518, 11);
        this.Descriptor189 = new TaggedValue(-1772165724, 11);
        this.Descriptor150 = new TaggedValue(1885016577, 2);
        this.Descriptor101 = new TaggedValue(-907734487, 11);
        this.Descriptor134 = new TaggedValue(961363471, 3);
        this.Descriptor148 = new TaggedValue(-289158606, 2);
        this.Descriptor103 = new TaggedValue(-1887132893, 11);
        this.Descriptor193 = new TaggedValue(-646006008, 11);
        this.Descriptor178 = new TaggedValue(878885113, 11);
        this.Descriptor135 = new TaggedValue(280024289, 11);
        this.Descriptor201 = new TaggedValue(-1421075738, 11);
        this.Descriptor143 = new TaggedValue(-1444629969, 11);
        this.Descriptor198 = new TaggedValue(1778463251, 12);
        this.Descriptor070 = new TaggedValue(1985932090, 2);
        this.Descriptor036 = new TaggedValue(-1218172526, 1);
        this.Descriptor142 = new TaggedValue(400845163, 11);
        this.Descriptor043 = new TaggedValue(-1340141762, 2);
        this.Descriptor133 = new TaggedValue(695950444, 11);
        this.Descriptor074 = new TaggedValue(2129742281, 11);
        this.Descriptor055 = new TaggedValue(1691784903, 1);
        this.Descriptor061 = new TaggedValue(992356554, 9);
        this.Descriptor037 = new TaggedValue(-491611509, 2);
        this.Descriptor039 = new TaggedValue(-1296164268, 11);
        this.Descriptor042 = new TaggedValue(1914515487, 11);
        this.Descriptor167 = new TaggedValue(-1813937254, 11);
        this.Descriptor114 = new TaggedValue(-1643595634, 11);
        this.Descriptor110 = new TaggedValue(1231886676, 11);
        this.Descriptor144 = new TaggedValue(-1641115236, 11);
        this.Descriptor001 = new TaggedValue(993035055, 4);
        this.Descriptor117 = new TaggedValue(-1436690027, 11);
        this.Descriptor123 = new TaggedValue(-52031752, 11);
        this.Descriptor185 = new TaggedValue(-328347483, 11);
        this.Descriptor072 = new TaggedValue(-1286664517, 11);
        this.Descriptor084 = new TaggedValue(-854163392, 11);
        this.Descriptor171 = new TaggedValue(-1635031239, 11);
        this.Descriptor022 = new TaggedValue(-306916548, 2);
        this.Descriptor214 = new TaggedValue(1991411069, 11);
        this.Descriptor077 = new TaggedValue(101442177, 11);
        this.Descriptor183 = new TaggedValue(1672748373, 11);
        this.Descriptor017 = new TaggedValue(1324044990, 0);
        this.Descriptor208 = new TaggedValue(-1204490293, 11);
        this.Descriptor079 = new TaggedValue(-509042190, 11);
        this.Descriptor099 = new TaggedValue(-248410622, 11);
        this.Descriptor195 = new TaggedValue(1205419447, 2);
        this.Descriptor048 = new TaggedValue(-74799074, 11);
        this.Descriptor008 = new TaggedValue(-2133886643, 11);
        this.Descriptor202 = new TaggedValue(1823892584, 2);
        this.Descriptor019 = new TaggedValue(1741783900, 11);
        this.Descriptor033 = new TaggedValue(1866025831, 11);
        this.Descriptor085 = new TaggedValue(-1471222855, 11);
        this.Descriptor186 = new TaggedValue(-101459615, 11);
        this.Descriptor082 = new TaggedValue(-340358106, 11);
        this.Descriptor155 = new TaggedValue(-956534020, 1);
        this.Descriptor145 = new TaggedValue(-971595616, 11);
        this.Descriptor177 = new TaggedValue(-1178323683, 11);
        this.Descriptor184 = new TaggedValue(-1182469912, 12);
        this.Descriptor075 = new TaggedValue(730846806, 11);
        this.Descriptor119 = new TaggedValue(-800593174, 11);
        this.Descriptor112 = new TaggedValue(-1368152245, 11);
        this.Descriptor207 = new TaggedValue(1856062411, 11);
        this.Descriptor122 = new TaggedValue(949286271, 11);
        this.Descriptor176 = new TaggedValue(-465857830, 11);
        this.Descriptor182 = new TaggedValue(1955544723, 11);
        this.Descriptor160 = new TaggedValue(-2106000617, 2);
        this.Descriptor128 = new TaggedValue(-6963574, 11);
        this.Descriptor100 = new TaggedValue(272437657, 11);
        this.Descriptor018 = new TaggedValue(-809145638, 2);
        this.Descriptor028 = new TaggedValue(321735185, 1);
        this.Descriptor065 = new TaggedValue(1881043790, 11);
        this.Descriptor196 = new TaggedValue(-24213276, 11);
        this.Descriptor187 = new TaggedValue(-1501183516, 3);
        this.Descriptor095 = new TaggedValue(-2055619773, 11);
        this.Descriptor010 = new TaggedValue(-1310381688, 11);
        this.Descriptor168 = new TaggedValue(833153045, 11);
        this.Descriptor136 = new TaggedValue(-2023911425, 1);
        this.Descriptor120 = new TaggedValue(2127123018, 11);
        this.Descriptor211 = new TaggedValue(-868464609, 11);
        this.Descriptor203 = new TaggedValue(-1646083016, 11);
        this.Descriptor020 = new TaggedValue(1647172560, 11);
        this.Descriptor090 = new TaggedValue(830952345, 11);
        this.Descriptor007 = new TaggedValue(-963468580, 12);
        this.Descriptor162 = new TaggedValue(1168532847, 11);
        this.Descriptor204 = new TaggedValue(267556337, 11);
        this.Descriptor154 = new TaggedValue(1577084210, 11);
        this.Descriptor199 = new TaggedValue(-378708718, 8);
        this.Descriptor097 = new TaggedValue(1695825293, 11);
        this.Descriptor060 = new TaggedValue(-375032219, 1);
        this.Descriptor023 = new TaggedValue(-1304079121, 2);
        this.Descriptor197 = new TaggedValue(396197342, 11);
        this.Descriptor146 = new TaggedValue(1420705586, 11);
        this.Descriptor080 = new TaggedValue(316180673, 11);
        this.Descriptor032 = new TaggedValue(163387898, 11);
        this.Descriptor105 = new TaggedValue(-1139763182, 11);
        this.Descriptor210 = new TaggedValue(-1440978004, 11);
        this.Descriptor025 = new TaggedValue(1534941302, 11);
        this.Descriptor011 = new TaggedValue(-880845304, 1);
        this.Descriptor179 = new TaggedValue(1609934901, 11);
        this.Descriptor139 = new TaggedValue(538692900, 11);
        this.Descriptor013 = new TaggedValue(-997783397, 11);
        this.Descriptor159 = new TaggedValue(-1144444809, 6);
        this.Descriptor096 = new TaggedValue(-1498061620, 11);
        this.Descriptor014 = new TaggedValue(519184147, 11);
        this.Descriptor016 = new TaggedValue(-1655138193, 2);
        this.Descriptor064 = new TaggedValue(-132538723, 11);
        this.Descriptor116 = new TaggedValue(683400639, 2);
        this.Descriptor172 = new TaggedValue(-1682081065, 11);
        this.Descriptor129 = new TaggedValue(1817764560, 11);
        this.Descriptor121 = new TaggedValue(505226250, 3);
        this.Descriptor147 = new TaggedValue(1727127223, 11);
        this.Descriptor057 = new TaggedValue(79736744, 11);
        this.Descriptor073 = new TaggedValue(602784202, 11);
        this.Descriptor045 = new TaggedValue(20156495, 1);
        this.Descriptor068 = new TaggedValue(-1328174347, 11);
        this.Descriptor078 = new TaggedValue(948481671, 11);
        this.Descriptor051 = new TaggedValue(-67034370, 11);
        this.Descriptor175 = new TaggedValue(805311434, 11);
        this.Descriptor212 = new TaggedValue(-1258261059, 10);
        this.Descriptor132 = new TaggedValue(575142415, 11);
        this.Descriptor026 = new TaggedValue(305643940, 12);
        this.Descriptor170 = new TaggedValue(1393166484, 11);
        this.Descriptor091 = new TaggedValue(-1376329189, 6);
        this.Descriptor038 = new TaggedValue(-733062461, 2);
        this.Descriptor027 = new TaggedValue(-1344495911, 11);
        this.Descriptor093 = new TaggedValue(-325099252, 11);
        this.Descriptor066 = new TaggedValue(-443545187, 2);
        this.Descriptor059 = new TaggedValue(1811513388, 11);
        this.Descriptor111 = new TaggedValue(1815891241, 11);
        this.Descriptor002 = new TaggedValue(1836153417, 11);
        this.Descriptor009 = new TaggedValue(-797247790, 11);
        this.Descriptor161 = new TaggedValue(-1581954032, 0);
        this.Descriptor030 = new TaggedValue(1430845192, 11);
        this.Descriptor158 = new TaggedValue(420822292, 11);
        this.Descriptor149 = new TaggedValue(-2140252847, 11);
        this.Descriptor194 = new TaggedValue(-1114264158, 11);
        this.Descriptor215 = new TaggedValue(1988760056, 11);
        this.Descriptor071 = new TaggedValue(1782667899, 11);
        this.Descriptor126 = new TaggedValue(23340253, 3);
        this.Descriptor115 = new TaggedValue(-909879787, 2);
        this.Descriptor044 = new TaggedValue(858119992, 2);
        this.Descriptor109 = new TaggedValue(1439777975, 11);
        this.Descriptor053 = new TaggedValue(-1502904250, 11);
        this.Descriptor107 = new TaggedValue(-1145916054, 11);
        this.Descriptor076 = new TaggedValue(-935829207, 11);
        this.Descriptor047 = new TaggedValue(-186325244, 11);
        this.Descriptor024 = new TaggedValue(150738580, 2);
        this.Descriptor127 = new TaggedValue(1130819277, 11);
        this.Descriptor034 = new TaggedValue(-774467122, 2);
        this.Descriptor067 = new TaggedValue(1937491817, 1);
        this.Descriptor200 = new TaggedValue(-1617901667, 11);
        this.Descriptor092 = new TaggedValue(-235327178, 11);
        this.Descriptor069 = new TaggedValue(-1118956412, 11);
        this.Descriptor192 = new TaggedValue(-1955467858, 2);
        this.Descriptor191 = new TaggedValue(-1796086792, 2);
        this.Descriptor153 = new TaggedValue(1280310092, 11);
        this.Descriptor094 = new TaggedValue(1824073680, 11);
        this.Descriptor006 = new TaggedValue(-1383281709, 3);
        this.Descriptor062 = new TaggedValue(-827148575, 11);
        this.Descriptor088 = new TaggedValue(61385853, 11);
        this.Descriptor052 = new TaggedValue(514703901, 11);
        this.Descriptor113 = new TaggedValue(-806229755, 11);
        this.Descriptor213 = new TaggedValue(-374223793, 1);
        this.Descriptor130 = new TaggedValue(-1009784280, 2);
        this.Descriptor087 = new TaggedValue(-140409301, 2);
        this.Descriptor141 = new TaggedValue(-1961426374, 11);
        this.Descriptor058 = new TaggedValue(-319793575, 2);
        this.Descriptor003 = new TaggedValue(1316370821, 11);
        this.Descriptor190 = new TaggedValue(-1717886447, 11);
        this.Descriptor138 = new TaggedValue(-1154075933, 11);
        this.Descriptor131 = new TaggedValue(-1064560545, 3);
        this.Descriptor015 = new TaggedValue(1166288548, 12);
        this.Descriptor156 = new TaggedValue(841912971, 2);
        this.Descriptor081 = new TaggedValue(-1564836612, 1);
        this.Descriptor166 = new TaggedValue(-1527557235, 2);
        this.Descriptor180 = new TaggedValue(-395380753, 11);
        this.Descriptor209 = new TaggedValue(1090232853, 1);
        this.Descriptor050 = new TaggedValue(-1616071196, 11);
        this.Descriptor152 = new TaggedValue(1760147054, 11);
        this.Descriptor174 = new TaggedValue(1758738699, 11);
        this.Descriptor054 = new TaggedValue(-1410742195, 11);
        this.Descriptor104 = new TaggedValue(1555216759, 11);
        this.Descriptor056 = new TaggedValue(-1478472162, 11);
        this.Descriptor031 = new TaggedValue(-1673774056, 11);
        this.Descriptor089 = new TaggedValue(-579084558, 2);
        this.Descriptor137 = new TaggedValue(-1877181165, 11);
        this.Descriptor021 = new TaggedValue(1974959398, 2);
    }

    /// <summary>
    /// Reads the ready flag. The overload that takes a bool is the matching setter, so the pair
    /// works like a property whose getter and setter share one name and differ only in their
    /// parameter lists.
    /// </summary>
    public bool IsReady()
    {
        return this.m_isReady;
    }

    /// <summary>
    /// Stores the flag without any check. Passing false after true resets it, and calling it again
    /// with the same value changes nothing.
    /// </summary>
    public void IsReady(bool value)
    {
        this.m_isReady = value;
    }
}

/// <summary>
/// Wraps one remote call, setting the current reading page, behind a method that reports its
/// outcome as a Result. Each instance takes its service from ServiceLocator.GetConfigApi when it is
/// built and keeps it for its lifetime. There is no other state, so one instance can serve several
/// calls.
/// </summary>
internal sealed class ReadingProgressService
{
    /// <summary>
    /// This field initializer runs before the empty constructor body, once for each new instance.
    /// If GetConfigApi throws, construction fails and the exception reaches the code that called
    /// new.
    /// </summary>
    private readonly IMyBookService m_myBookService = ServiceLocator.GetConfigApi();

    public ReadingProgressService()
    {
    }

    /// <summary>
    /// Sends the request unchanged and turns the outcome into a FluentResults Result, so a refusal
    /// from the server does not throw. There are three outcomes. A true success flag in the
    /// response status gives Result.Ok(). Any other status gives a failed Result whose Failure
    /// carries the server's code and message. A JsonException raised while awaiting the call gives
    /// a failed Result with an UnexpectedResponseFailure. Any other exception is not caught and
    /// comes out of the returned task.
    /// </summary>
    public async Task<Result> SetCurrentReadingPageAsync(UserSetCurrentReadingPageRequest request)
    {
        try
        {
            // A JsonException thrown during this await is the only exception the catch below turns
            // into a Result.
            ServerResponse<object> response = await this.m_myBookService.SetCurrentReadingPage(request);
            // Only Status.success decides the outcome. The payload is typed as object and is not
            // read here, so a successful call returns no data to the caller.
            if (response.Status.success)
            {
                return Result.Ok();
            }
            // The server's code and message are copied into the Failure as they arrive, so callers
            // can branch on the same code the server sent.
            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            // GetType().Name evaluates to "ReadingProgressService" here, because the class is
            // sealed, so the failure names the service whose response could not be parsed. The
            // caught exception is discarded, and its details do not reach the Result.
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
}
