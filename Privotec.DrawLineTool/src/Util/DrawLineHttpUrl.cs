/*
 * Holds string constants for the drawline service endpoints and for pages the tool opens, grouped
 * by endpoint. Each group has a Test constant with a full address on the test host, a plain
 * constant whose value is just its own identifier, and, where the endpoint takes query arguments,
 * a Params constant with only the query part. All members are compile-time consts with no logic,
 * so callers pick a form and fill the placeholders themselves, for example with string.Format.
 */
namespace Privotec.DrawLineTool.Util
{
	internal class DrawLineHttpUrl
	{
		/// <summary>
		/// {0} takes market and {1} takes hq_code, and source is fixed at 1. The Params constant
		/// below has the same placeholders in the same order, so one set of format arguments fills
		/// either form.
		/// </summary>
		public const string GetDrawLineMetaDataTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";

		/// <summary>
		/// The value is the identifier text, not an address; the same holds for every constant here
		/// that ends in Url without Test.
		/// </summary>
		public const string GetDrawLineMetaDataUrl = @"GetDrawLineMetaDataUrl";

		public const string GetDrawLineMetaDataParams = @"market={0}&hq_code={1}&source=1";

		/// <summary>
		/// {0} is the count; formatting with 5 gives a query ending in count=5.
		/// </summary>
		public const string GetDrawLineCloudIDTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/id?count={0}";

		public const string GetDrawLineCloudIDUrl = @"GetDrawLineCloudIDUrl";

		public const string GetDrawLineCloudIDParams = @"count={0}";

		/// <summary>
		/// The upload, update, download, delete, sync report and count endpoints have no query
		/// placeholders and no Params constant, so any arguments they need are not carried by these
		/// strings.
		/// </summary>
		public const string UploadDrawLineToCloudTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/add_line";

		public const string UploadDrawLineToCloudUrl = @"UploadDrawLineToCloudUrl";

		public const string UploadModifiedLineToCloudTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/update_line";

		public const string UploadModifiedLineToCloudUrl = @"UploadModifiedLineToCloudUrl";

		public const string DownloadDrawlineTestUrl = @"https://futures-test.example/mobileweb/drawline/storage/lines/v2/download";

		public const string DownloadDrawlineUrl = @"DownloadDrawlineUrl";

		public const string DeleteDrawlineTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/delete_line";

		public const string DeleteDrawlineUrl = @"DeleteDrawlineUrl";

		public const string ReportSyncTimeTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/report/v1/client_sync";

		public const string ReportSyncTimeUrl = @"ReportSyncTimeUrl";

		/// <summary>
		/// The third placeholder {2} is period; the Params string below keeps the same
		/// three-argument order.
		/// </summary>
		public const string GetSubscribedDrawLineTestUrl = @"https://futures-test.example/mobileweb/drawline/plan/share/v1/subscribe_list?market={0}&hq_code={1}&period={2}";

		public const string GetSubscribedDrawLineUrl = @"GetSubscribedDrawLineUrl";

		public const string GetSubscribedDrawLineParams = @"market={0}&hq_code={1}&period={2}";

		public const string GetRecommendPlanTestUrl = @"https://futures-test.example/mobileweb/drawline/operation/share/v1/expert_recommend_post?market={0}&hq_code={1}";

		public const string GetRecommendPlanUrl = @"GetRecommendPlanUrl";

		public const string GetRecommendPlanParams = @"market={0}&hq_code={1}";

		public const string GetSharePostInfoTestUrl = @"https://futures-test.example/mobileweb/drawline/operation/share/v1/share_post_info?share_id={0}&userid={1}";

		public const string GetSharePostInfoUrl = @"GetSharePostInfoUrl";

		public const string GetSharePostInfoParams = @"share_id={0}&userid={1}";

		public const string DownloadSharedPlanDrawlineTestUrl = @"https://futures-test.example/mobileweb/drawline/storage/share_line/v1/download?share_id={0}";

		public const string DownloadSharedPlanDrawlineUrl = @"DownloadSharedPlanDrawlineUrl";

		public const string DownloadSharedPlanDrawlineParams = @"share_id={0}";

		/// <summary>
		/// share_id fills {0} and share_user_id fills {1}; the cancel endpoint below takes only
		/// share_id.
		/// </summary>
		public const string SubscribePlanTestUrl = @"https://futures-test.example/mobileweb/drawline/plan/share/v1/subscribe?share_id={0}&share_user_id={1}";

		public const string SubscribePlanUrl = @"SubscribePlanUrl";

		public const string SubscribePlanParams = @"share_id={0}&share_user_id={1}";

		public const string CancelSubscribePlanTestUrl = @"https://futures-test.example/mobileweb/drawline/plan/share/v1/unsubscribe?share_id={0}";

		public const string CancelSubscribePlanUrl = @"CancelSubscribePlanUrl";

		public const string CancelSubscribePlanParams = @"share_id={0}";

		public const string GetSubscribePlanCountTestUrl = @"https://futures-test.example/mobileweb/drawline/plan/share/v1/subscribe_count";

		public const string GetSubscribePlanCountUrl = @"GetSubscribePlanCountUrl";

		public const string GetDrawLineCountTestUrl = @"https://futures-test.example/mobileweb/drawline/metadata/lines/v1/line_count";

		public const string GetDrawLineCountUrl = @"GetDrawLineCountUrl";


		/// <summary>
		/// 打开分享画线编辑器地址
		/// </summary>
		public const string OpenDrawLineShareEditorTestUrl = @"https://futures-test.example/drawline-community/fu-editor-pc.html";

		public const string OpenDrawLineShareEditorUrl = @"OpenDrawLineShareEditorUrl";

		/// <summary>
		/// This page spells its key hqCode instead of the hq_code used by the data endpoints, and
		/// OpenFuturesCommunityParams matches that spelling, so the two query strings are not
		/// interchangeable.
		/// </summary>
		public const string OpenFuturesCommunityTestUrl = @"https://futures-test.example/community/pc/ften-drawline.html?market={0}&hqCode={1}";

		public const string OpenFuturesCommunityUrl = @"OpenFuturesCommunityUrl";

		public const string OpenFuturesCommunityParams = @"market={0}&hqCode={1}";

		/// <summary>
		/// {0} fills pid, and source is fixed at 2 here, unlike the source=1 in the metadata query.
		/// </summary>
		public const string OpenPostDetailTestUrl = @"https://futures-test.example/community/pc/detail.html?pid={0}&source=2";

		public const string OpenPostDetailUrl = @"OpenPostDetailUrl";

		public const string OpenPostDetailParams = @"pid={0}&source=2";
	}
}
