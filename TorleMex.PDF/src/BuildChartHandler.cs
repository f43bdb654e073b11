namespace TorleMex.PDF
{
    using System.Collections.Generic;
    using TorleMex.Mobile.Model.Pest;

    /// <summary>
    /// Chart handler method.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="summary">The summary.</param>
    /// <param name="startDate">The start date.</param>
    /// <param name="endDate">The end date.</param>
    /// <param name="chartType">The type of chart to build.</param>
    /// <param name="pestGroup">The name of the pest group we are generating chart for.</param>
    /// <returns>The PNG of the chart as byte array.</returns>
    public delegate byte[] BuildChartHandler(
        object context,
        PestChartingSummary summary,
        System.DateTime startDate,
        System.DateTime endDate,
        string chartType,
        string pestGroup);

    /// <summary>
    /// Returns every chart image for one pest group, one byte array per chart; unlike
    /// BuildChartHandler it takes no date range, chart type or summary, so the implementer decides
    /// what those are.
    /// </summary>
    public delegate List<byte[]> GetChartsHandler(string pestGroup);
}
