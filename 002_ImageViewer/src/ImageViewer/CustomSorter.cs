/*
 * Orders package index entries by a hand-built weight table keyed on each entry's FullInstance
 * value. Sort builds the table with PrepareGroups on every call and gives it to the nested
 * CustomComparer, which LINQ's OrderBy or OrderByDescending uses with an identity key.
 * PrepareGroups gives one weight per block of keys: twenty blocks get weights 0 to 19, and seven
 * more get 4096 to 28672 in steps of 4096. The comparer gives any entry not in the table 0x10000
 * (65536), so unlisted entries come last in ascending order and first in descending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Sims4.GameData.Package;

namespace ImageViewer
{
	/// <summary>
	/// Keeps no state between calls, because every Sort call builds a fresh table and comparer.
	/// </summary>
	internal class CustomSorter
	{
		/// <summary>
		/// The result is lazy: the comparer and its table are built here, but entries are compared
		/// only when the result is enumerated, and each enumeration sorts again with the same
		/// table.
		/// </summary>
		public IEnumerable<IndexEntry> Sort(IEnumerable<IndexEntry> items, bool descending = false)
		{
			// Descending order reverses the blocks: unlisted entries (65536) come first, then
			// 28672 down to 4096, then 19 down to 0.
			if (descending)
			{
				// The identity key selector lets the comparer see the whole entry.
				// OrderByDescending is stable, so entries of equal weight keep their input order.
				return items.OrderByDescending(k => k, new CustomComparer(PrepareGroups()));
			}
			// Worked example: entries with FullInstance 175202970878630011, 31510104621278969 and
			// a value absent from the table come out as 31510104621278969 (weight 0), then
			// 175202970878630011 (4096), then the absent one (65536). Ties keep their input order
			// because OrderBy is stable.
			return items.OrderBy(k => k, new CustomComparer(PrepareGroups()));
		}

		/// <summary>
		/// Builds the map from FullInstance to weight. Every key is written with the indexer, so a
		/// key assigned twice keeps the weight of its last assignment, and the order of blocks in
		/// this method matters for repeated keys.
		/// </summary>
		private Dictionary<ulong, int> PrepareGroups()
		{
			var filters = new Dictionary<ulong, int>();

			// From here the weight rises by one per block and reaches 19 in the last incremented
			// block. All of these weights are below the 4096 of the fixed blocks further down.
			int weight = 0;
			// Weight 0 block: these entries sort before every other entry in ascending order.
			filters[14233156485341103784] = weight;
			filters[14393368217361241235] = weight;
			filters[31510104621278969] = weight;
			filters[440236961472625833] = weight;
			filters[619558610045048075] = weight;
			filters[1923077029245333229] = weight;
			filters[15407633712124499854] = weight;
			filters[16361609889225962755] = weight;
			filters[17997982946658043695] = weight;
			filters[9531687956301659614] = weight;
			filters[12328059208198000225] = weight;
			filters[12309573550080501362] = weight;
			filters[3413810412294067411] = weight;
			filters[4336124770805825980] = weight;
			filters[3542062894809725466] = weight;
			filters[5372266075475434295] = weight;
			filters[5826231282923919937] = weight;

			// Weight 1: sorts after the weight 0 block and before weight 2.
			++weight;
			filters[9463163445428708179] = weight;
			filters[9813081456334340428] = weight;
			filters[10732999138965908392] = weight;
			filters[12000050822599212135] = weight;
			filters[12696451849791305893] = weight;
			filters[12918009320111139476] = weight;
			filters[14582432050537197483] = weight;
			filters[1048967400619624811] = weight;
			filters[3202107012593807121] = weight;
			filters[3902857303715962973] = weight;
			filters[4431980679131464963] = weight;
			filters[5499256925559621366] = weight;
			filters[5512153660775701098] = weight;
			filters[6155059845255908644] = weight;
			filters[7111840236943174097] = weight;
			filters[8210754112705213837] = weight;
			filters[8379213127274475281] = weight;
			// These nine keys repeat keys already written just above in the same block. Writing
			// them again stores the same weight 1, so the resulting map is unchanged.
			filters[3202107012593807121] = weight;
			filters[3902857303715962973] = weight;
			filters[4431980679131464963] = weight;
			filters[5499256925559621366] = weight;
			filters[5512153660775701098] = weight;
			filters[6155059845255908644] = weight;
			filters[7111840236943174097] = weight;
			filters[8210754112705213837] = weight;
			filters[8379213127274475281] = weight;

			// Weight 2.
			++weight;
			filters[24364083164660852] = weight;
			filters[2940320372282998802] = weight;
			filters[2946848576720030453] = weight;
			filters[16209242495108689310] = weight;
			filters[16323240808452524176] = weight;
			filters[17944386012013429446] = weight;
			filters[10206337919051498238] = weight;
			filters[10951945980444871331] = weight;
			filters[12053179830443164974] = weight;
			filters[13068880540619586803] = weight;
			filters[13400743120757616224] = weight;
			filters[14649456637459616996] = weight;
			filters[3189236017951997424] = weight;
			filters[3389673510459887771] = weight;
			filters[4364750138334023961] = weight;
			filters[4493130470129130391] = weight;
			filters[6361409018681665186] = weight;

			// Weight 3.
			++weight;
			filters[1404673065934595461] = weight;
			filters[1986516772642587399] = weight;
			filters[15566179034601070060] = weight;
			filters[15947593895591637064] = weight;
			filters[16100781075824594420] = weight;
			filters[16923312936861768449] = weight;
			filters[17323858068389086268] = weight;
			filters[18298934696263222442] = weight;
			filters[9656214366726950168] = weight;
			filters[13260793911651649792] = weight;
			filters[13267738735826440950] = weight;
			filters[13558003509566541514] = weight;
			filters[13757049916428957345] = weight;
			filters[14357715881115240918] = weight;
			filters[6511046985547701622] = weight;
			filters[9039370082818745653] = weight;
			filters[9192286783191163075] = weight;

			// Weight 4.
			++weight;
			filters[995496284939194241] = weight;
			filters[1340587802107583255] = weight;
			filters[1424452027879662583] = weight;
			filters[1977949044151500381] = weight;
			filters[17065247491374296817] = weight;
			filters[9903179304311885487] = weight;
			filters[10108111651517897483] = weight;
			filters[10400368182253887023] = weight;
			filters[13910648293558537432] = weight;
			filters[15009271748948169368] = weight;
			filters[3761271348449354872] = weight;
			filters[4020728834896114341] = weight;
			filters[5471922477241912213] = weight;
			filters[6026687847329463084] = weight;
			filters[7477888086745030354] = weight;
			filters[8636794412029248777] = weight;
			filters[8506400183703129246] = weight;

			// Weight 5.
			++weight;
			filters[1255928783640822893] = weight;
			filters[2965805401013983924] = weight;
			filters[17536053619694600194] = weight;
			filters[9665284727100526374] = weight;
			filters[9665300120263321454] = weight;
			filters[10350494903049094407] = weight;
			filters[11053697002260867153] = weight;
			filters[13182135012982931074] = weight;
			filters[13269633374583301654] = weight;
			filters[14655831336165719092] = weight;
			filters[3390316506380919176] = weight;
			filters[4437102849293324855] = weight;
			filters[5741639714866453250] = weight;
			filters[5888285496522840596] = weight;
			filters[7359607134058002218] = weight;
			filters[8131177324333394744] = weight;
			filters[8900271517263349867] = weight;
			filters[9169035319392988247] = weight;

			// Weight 6.
			++weight;
			filters[1069689957505686283] = weight;
			filters[2511542099796502690] = weight;
			filters[2934576718021272038] = weight;
			filters[15625760972828454201] = weight;
			filters[15998887889037798939] = weight;
			filters[16156706929751660711] = weight;
			filters[17221898910904598351] = weight;
			filters[17264176514093881649] = weight;
			filters[18035781888741376931] = weight;
			filters[9468363479327233409] = weight;
			filters[10701361066537155168] = weight;
			filters[11917125435267875462] = weight;
			filters[14112852712710496772] = weight;
			filters[8151319254956971914] = weight;

			// Weight 7.
			++weight;
			filters[547705759026804638] = weight;
			filters[15829278830786146346] = weight;
			filters[17540958206386868761] = weight;
			filters[10018582056873773164] = weight;
			filters[10898585826847402105] = weight;
			filters[11578350322336794160] = weight;
			filters[12796087070326693706] = weight;
			filters[15361736902631375597] = weight;
			filters[11759323292772957880] = weight;
			filters[12293322463622811580] = weight;
			filters[2433439669167976992] = weight;
			filters[17301929981315602764] = weight;
			filters[17584561337996532155] = weight;
			filters[3112168482064170523] = weight;
			filters[5463509282735756153] = weight;
			filters[9199850365848827173] = weight;
			filters[4139226507355334058] = weight;
			filters[4181510707614386757] = weight;
			filters[7422358026415475262] = weight;
			filters[8455705413203843279] = weight;

			// Weight 8.
			++weight;
			filters[11352617606949566302] = weight;
			filters[13232764793212575998] = weight;
			filters[13257477389580976271] = weight;
			filters[2549753864416665632] = weight;
			filters[2785223386791243465] = weight;
			filters[15737189725954642669] = weight;
			filters[18235246677026820744] = weight;
			filters[3847042957643941758] = weight;
			filters[4064713404460995250] = weight;
			filters[4797110121010060320] = weight;
			filters[4975339751099881357] = weight;
			filters[5633517769916393308] = weight;
			filters[5889367244643900436] = weight;
			filters[7101689098500214084] = weight;
			filters[7338527199249377659] = weight;
			filters[8956496817464182841] = weight;
			filters[4901094665088251026] = weight;

			// Weight 9.
			++weight;
			filters[554606525648910445] = weight;
			filters[789034756378344801] = weight;
			filters[1057481899159058371] = weight;
			filters[15636032375970209223] = weight;
			filters[15774707952007781864] = weight;
			filters[9771583473624948273] = weight;
			filters[10267826284262717240] = weight;
			filters[12644854335909269364] = weight;
			filters[12644874127118577124] = weight;
			filters[13888727751261890278] = weight;
			filters[14470868475412059218] = weight;
			filters[5895127201014628690] = weight;
			filters[5966894090657564978] = weight;
			filters[6295637148169843654] = weight;
			filters[7513785412113814260] = weight;
			filters[8646977948841429028] = weight;
			filters[8668144106141756933] = weight;
			filters[8799883654097564352] = weight;

			// Weight 10.
			++weight;
			filters[1337541325761502444] = weight;
			filters[2608471650277158156] = weight;
			filters[16277120412745641708] = weight;
			filters[17879188122327950277] = weight;
			filters[10140176369875735146] = weight;
			filters[11141593657237115183] = weight;
			filters[13893193716412683622] = weight;
			filters[14051285436010341530] = weight;
			filters[14532989174360166137] = weight;
			filters[14640031519110367871] = weight;
			filters[3889029347871130515] = weight;
			filters[4992486307540373151] = weight;
			filters[7543899562859283104] = weight;
			filters[7914990592305050498] = weight;
			filters[8048169753720533818] = weight;
			filters[8380280823486538928] = weight;
			filters[9007238919845865198] = weight;

			// Weight 11.
			++weight;
			filters[10599867194921615151] = weight;
			filters[10855446040486022439] = weight;
			filters[11128761871918449504] = weight;
			filters[918322449037051024] = weight;
			filters[1763995045656988921] = weight;
			filters[2315392403490813135] = weight;
			filters[16022900030057395536] = weight;
			filters[18324721535225289658] = weight;
			filters[3421164525877198659] = weight;
			filters[3468051999314822166] = weight;
			filters[4518086495340789525] = weight;
			filters[4911598841763059533] = weight;
			filters[7040069837833969812] = weight;
			filters[7197895475617600993] = weight;
			filters[7766824854923461677] = weight;
			filters[7877501335501954825] = weight;
			filters[8961469245842238983] = weight;

			// Weight 12.
			++weight;
			filters[9373415336134915146] = weight;
			filters[9722862714303135330] = weight;
			filters[10176781742263236069] = weight;
			filters[10323489096570803163] = weight;
			filters[10390780562314616742] = weight;
			filters[11923457147715098144] = weight;
			filters[12919713127029100857] = weight;
			filters[13139221516445818694] = weight;
			filters[15090065564101727684] = weight;
			filters[2291504563706807499] = weight;
			filters[16679965568810688065] = weight;
			filters[16975819265452207835] = weight;
			filters[17133638306166069607] = weight;
			filters[4635220743412247545] = weight;
			filters[6231358681488391439] = weight;
			filters[6273917759654497009] = weight;
			filters[6800358429538457955] = weight;

			// Weight 13.
			++weight;
			filters[335973949540089521] = weight;
			filters[1036724240662245373] = weight;
			filters[1565566141100925347] = weight;
			filters[2645739122745161226] = weight;
			filters[2755284002422437654] = weight;
			filters[2899528521453270535] = weight;
			filters[15501281617819518916] = weight;
			filters[16629296936298636555] = weight;
			filters[9830318786737588293] = weight;
			filters[10051876257057421876] = weight;
			filters[11838740602376836043] = weight;
			filters[4245707173889456497] = weight;
			filters[5222179434758140077] = weight;
			filters[5635521679114113841] = weight;
			filters[6596748907398168563] = weight;
			filters[6946948393280622828] = weight;
			filters[7744142986042012616] = weight;

			// Weight 14. Five keys of this block are written again in the weight 18 block below,
			// and they end up with weight 18.
			++weight;
			filters[9566154123531595314] = weight;
			filters[10070043734066925042] = weight;
			filters[12688836416059905508] = weight;
			filters[13388474484017554087] = weight;
			filters[14042584713880826226] = weight;
			filters[1733115347533805951] = weight;
			filters[16049780875692416593] = weight;
			filters[16324133600723474114] = weight;
			filters[17589475002337710942] = weight;
			filters[17893586976644636792] = weight;
			filters[1973116296997702790] = weight;
			filters[2278302697601178394] = weight;
			filters[2394816590709066372] = weight;
			filters[2477329313254286692] = weight;
			filters[2988511342941481896] = weight;
			filters[15411178086223745150] = weight;
			filters[16157769598316709911] = weight;
			filters[17802542486546052615] = weight;
			filters[5406802611449575643] = weight;
			filters[5461961556692143869] = weight;
			filters[5910995836496851521] = weight;
			filters[7412757225836411448] = weight;

			// Weight 15.
			++weight;
			filters[9497047219256527074] = weight;
			filters[10555988072902742341] = weight;
			filters[10735325114637959670] = weight;
			filters[12304078902558459869] = weight;
			filters[13929318283351681848] = weight;
			filters[14106216867764836583] = weight;
			filters[2315892742122493671] = weight;
			filters[3267804445158045580] = weight;
			filters[3451939806800770765] = weight;
			filters[3784050876566775883] = weight;
			filters[3978591582917348159] = weight;
			filters[4919389400523349346] = weight;
			filters[5524858083163653269] = weight;
			filters[6321019617597767334] = weight;
			filters[6774973829929970881] = weight;
			filters[7876198883835238903] = weight;
			filters[9158900526262928971] = weight;
			filters[9158915919425724023] = weight;

			// Weight 16.
			++weight;
			filters[807444622630997381] = weight;
			filters[2183708795428446793] = weight;
			filters[2875844004342497964] = weight;
			filters[16360400687221664879] = weight;
			filters[16400017318267388819] = weight;
			filters[16732192159707830396] = weight;
			filters[16747435406741800851] = weight;
			filters[18308555175431681113] = weight;
			filters[11047648209873101675] = weight;
			filters[13422354088260143253] = weight;
			filters[13443478728288637220] = weight;
			filters[13824920126860841358] = weight;
			filters[14984143111493984845] = weight;
			filters[4840995303658960187] = weight;
			filters[6810274431897470393] = weight;
			filters[7392492121861614112] = weight;

			// Weight 17.
			++weight;
			filters[180329074482747943] = weight;
			filters[351272882490472610] = weight;
			filters[466801125875512517] = weight;
			filters[709223751479582272] = weight;
			filters[909590875243267275] = weight;
			filters[15939958554624083987] = weight;
			filters[15991025521657591684] = weight;
			filters[17155740515540855817] = weight;
			filters[11896441099462306862] = weight;
			filters[12316754556272148640] = weight;
			filters[12399249686631317424] = weight;
			filters[13471419477307892259] = weight;
			filters[15219490515754302038] = weight;
			filters[5359880400183263826] = weight;
			filters[5893606892149321166] = weight;
			filters[6336416432726383678] = weight;
			filters[8993702940956897268] = weight;

			// Weight 18.
			++weight;
			filters[9731545004014165041] = weight;
			filters[10561615763506775210] = weight;
			filters[10804053782273640039] = weight;
			filters[11233271208981622380] = weight;
			filters[14841034048206508942] = weight;
			filters[15018236247131609881] = weight;
			filters[15171177136759848003] = weight;
			// These five keys were first set in the weight 14 block. This later assignment
			// overwrites them, so the comparer ranks them at 18. Moving this block above that one
			// would leave them at 14.
			filters[1733115347533805951] = weight;
			filters[16049780875692416593] = weight;
			filters[16324133600723474114] = weight;
			filters[17589475002337710942] = weight;
			filters[17893586976644636792] = weight;
			filters[3101699923783699187] = weight;
			filters[7135320973555867331] = weight;
			filters[7171343051191915613] = weight;
			filters[7639111478742097851] = weight;
			filters[6867541288466705321] = weight;

			// Weight 19, the last block set by increment and the last before the jump to 4096.
			++weight;
			filters[73379948625485860] = weight;
			filters[346235728964184746] = weight;
			filters[1272043749985861829] = weight;
			filters[1540838338441090081] = weight;
			filters[1836692035082609851] = weight;
			filters[16227329970369054489] = weight;
			filters[16324396744892416166] = weight;
			filters[9539256999805167343] = weight;
			filters[9581534602994450641] = weight;
			filters[10107975272878411587] = weight;
			filters[13030479557643088962] = weight;
			filters[13575955790761214214] = weight;
			filters[13631387414887578811] = weight;
			filters[15231073991055051776] = weight;
			filters[11833510645138984875] = weight;
			filters[7820395971858845017] = weight;
			filters[8229181788865517383] = weight;

			// From here the weights are set directly in steps of 4096. The wide gap above 19 keeps
			// these blocks after all incremented blocks in ascending order.
			weight = 4096;
			filters[175202970878630011] = weight;
			filters[1645177089760847265] = weight;
			filters[1825824266753649655] = weight;
			filters[2328588873457531521] = weight;
			filters[16835463436222704161] = weight;
			filters[9238280886992432507] = weight;
			filters[10874843737509360624] = weight;
			filters[11177742736310671699] = weight;
			filters[12236665997770835693] = weight;
			filters[12257845349210702170] = weight;
			filters[15359293314717735046] = weight;
			filters[3996500298246381347] = weight;
			filters[5688074082362902493] = weight;
			filters[6731800276277480696] = weight;
			filters[7277276509395605948] = weight;
			filters[7413591862437424501] = weight;

			// Second fixed block, weight 8192.
			weight = 8192;
			filters[9279222623412943025] = weight;
			filters[10240449851696997747] = weight;
			filters[10590649337579452012] = weight;
			filters[11387843930340841800] = weight;
			filters[13474019731036417477] = weight;
			filters[13695577201356251060] = weight;
			filters[698238488408796484] = weight;
			filters[1826253806887914123] = weight;
			filters[15482441546675665227] = weight;
			filters[3979674893838918705] = weight;
			filters[4680425184961074557] = weight;
			filters[5209267085399754531] = weight;
			filters[6289440067043990410] = weight;
			filters[6398984946721266838] = weight;
			filters[6543229465752099719] = weight;
			filters[7889408118188285681] = weight;
			filters[8865880379056969261] = weight;

			// Weight 12288.
			weight = 12288;
			filters[9713876738403293216] = weight;
			filters[10143554914616723678] = weight;
			filters[10908169285601043178] = weight;
			filters[11350978826178105690] = weight;
			filters[12339271196943062847] = weight;
			filters[13748165245867013174] = weight;
			filters[14433676688001710991] = weight;
			filters[506924554809181468] = weight;
			filters[643246504920769173] = weight;
			filters[2341036749210234620] = weight;
			filters[4515126972445077642] = weight;
			filters[5540282052265732252] = weight;
			filters[6019767078991120559] = weight;
			filters[6523621355851787497] = weight;
			filters[6687667334816550659] = weight;
			filters[8816133932840948240] = weight;
			filters[8942271363755797938] = weight;

			// Weight 16384.
			weight = 16384;
			filters[9278683433336604960] = weight;
			filters[9438883756767862289] = weight;
			filters[10205605463073447549] = weight;
			filters[10929973719585547908] = weight;
			filters[11263537596950767735] = weight;
			filters[11413018379518547429] = weight;
			filters[11595719035460978205] = weight;
			filters[1076749538280758643] = weight;
			filters[16361688423270570288] = weight;
			filters[16421665479629954169] = weight;
			filters[16683477860515032224] = weight;
			filters[17811774653970972119] = weight;
			filters[17982827029761706150] = weight;
			filters[16016596906102181343] = weight;
			filters[5417113603217557546] = weight;
			filters[5653969296152772393] = weight;
			filters[7854563729564735487] = weight;

			// Weight 20480.
			weight = 20480;
			filters[12227582756900010035] = weight;
			filters[12233411373336379241] = weight;
			filters[12530992944183016975] = weight;
			filters[12593750122112653583] = weight;
			filters[14035602264403470014] = weight;
			filters[14127410158212726896] = weight;
			filters[14950686442755427530] = weight;
			filters[358516648152674677] = weight;
			filters[1020520117820786682] = weight;
			filters[1129770179079142311] = weight;
			filters[2545961045201471109] = weight;
			filters[15556155125395731709] = weight;
			filters[17541352336637896179] = weight;
			filters[18091299085895762415] = weight;
			filters[7199768002856493492] = weight;
			filters[9104918056557751373] = weight;
			filters[7886486118613702334] = weight;

			// Weight 24576.
			weight = 24576;
			filters[12281905335469453868] = weight;
			filters[12343599082218822893] = weight;
			filters[12675428677008005995] = weight;
			filters[13114852613145290591] = weight;
			filters[13933490290834757378] = weight;
			filters[14416517358581705397] = weight;
			filters[1245786504397955173] = weight;
			filters[1424842071156350230] = weight;
			filters[2871435719160316541] = weight;
			filters[15666351630371200993] = weight;
			filters[16709029935570866392] = weight;
			filters[17012459914063181079] = weight;
			filters[18050278326704159083] = weight;
			filters[18388706494674578946] = weight;
			filters[4551132069473336839] = weight;
			filters[5218046009235034119] = weight;
			filters[8978289654923595718] = weight;

			// Highest weight in the table, 28672, still below the 65536 that Compare gives to
			// unlisted entries.
			weight = 28672;
			filters[9743282797063108750] = weight;
			filters[9920484995988209689] = weight;
			filters[10073425885616447811] = weight;
			filters[10952029624549016401] = weight;
			filters[11226382349580073922] = weight;
			filters[12491723751194310750] = weight;
			filters[12795835725501236600] = weight;
			filters[15082108170099957375] = weight;
			filters[1769790037323305129] = weight;
			filters[2037569722412467139] = weight;
			filters[2073591800048515421] = weight;
			filters[2541360227598697659] = weight;
			filters[16450692746349850611] = weight;
			filters[4633793752870764849] = weight;
			filters[5463864512363375018] = weight;
			filters[5706302531130239847] = weight;
			filters[6135519957838222188] = weight;

			// The map goes straight to the comparer built in Sort, and this class keeps no other
			// reference to it.
			return filters;
		}

		/// <summary>
		/// Ranks two entries only by their table weights and reads no other field. Entries of equal
		/// weight, including any two unlisted ones, compare as equal and keep the order that the
		/// stable LINQ sort preserves.
		/// </summary>
		private class CustomComparer : IComparer<IndexEntry>
		{
			/// <summary>
			/// Only read after construction, through TryGetValue lookups in Compare.
			/// </summary>
			private Dictionary<ulong, int> _filters;

			/// <summary>
			/// Stores the given map reference as it is, with no copy and no check.
			/// </summary>
			public CustomComparer(Dictionary<ulong, int> filters)
			{
				_filters = filters;
			}

			/// <summary>
			/// Returns a negative, zero or positive value as x's weight is below, equal to or above
			/// y's. For example, x at weight 3 and an unlisted y give 3.CompareTo(65536), which is
			/// negative, so x sorts first in ascending order.
			/// </summary>
			public int Compare(IndexEntry x, IndexEntry y)
			{
				// TryGetValue returns false for keys not in the table instead of throwing, and the
				// fallback below replaces the out value.
				if (!_filters.TryGetValue(x.FullInstance, out int xWeight))
				{
					// 0x10000 is 65536, which is above every weight in the table (the largest is
					// 28672), so unlisted entries rank after all blocks.
					xWeight = 0x10000;
				}
				// The same lookup and fallback as for x, so both sides are weighted by one rule.
				if (!_filters.TryGetValue(y.FullInstance, out int yWeight))
				{
					yWeight = 0x10000;
				}

				// The weights stay between 0 and 65536, and Int32.CompareTo returns their ordering
				// without arithmetic.
				return xWeight.CompareTo(yWeight);
			}
		}
	}
}
