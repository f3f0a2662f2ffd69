/*
 * Builds a right-to-left HTML page for a term assessment notebook, with a two-row header, one row
 * per student and a footer of class statistics. StudentRow and ClassStats carry already formatted
 * text, and every value is HTML-encoded before it enters the page. Most cells call the page's
 * cellClicked script, which navigates to a mauicall URL carrying the student Id and a column key
 * for a hosting WebView to intercept. The order of dynamicEvalCols sets both the header columns
 * and the cell order in each row.
 */
using System.Net;
using System.Text;
using System.Web;

namespace Obvolix.ViewModels
{
    public class StudentRow
    {
        public Guid StudentId { get; set; }
        public string Number { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Keyed by the dynamic column header text; a header with no entry renders as an empty
        /// cell.
        /// </summary>
        public Dictionary<string, string> ContinuousAssessmentValues { get; set; } = new();
        public string ContinuousAssessmentAverage { get; set; } = string.Empty;
        public string Test1 { get; set; } = string.Empty;
        public string Exam { get; set; } = string.Empty;
        public string TermAverage { get; set; } = string.Empty;
        public string Remarks { get; set; } = string.Empty;
    }

    public class ClassStats
    {
        /// <summary>
        /// These dotted defaults fill the printed fields when a statistic is not set.
        /// </summary>
        public string ClassName { get; set; } = "....................";
        public string NotebookName { get; set; } = "....................";
        public string MaxAverage { get; set; } = "..........";
        public string MinAverage { get; set; } = "..........";
        public string ClassAverage { get; set; } = "..........";
        public string AboveTenCount { get; set; } = "..........";
        public string BelowTenCount { get; set; } = "..........";
    }

    public static class HtmlGenerator
    {
        /// <summary>
        /// Null becomes an empty cell rather than an exception.
        /// </summary>
        private static string Encode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);

        /// <summary>
        /// Column names sit inside a single-quoted JavaScript string within a double-quoted onclick
        /// attribute, so they are JavaScript-escaped first and HTML-encoded second; the browser
        /// decodes the attribute before running the script. Example: Devoir 'A' becomes Devoir
        /// \'A\' and then Devoir \&amp;#39;A\&amp;#39; in the markup.
        /// </summary>
        private static string EncodeJsArg(string value) =>
            WebUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(value ?? string.Empty));
        /// <summary>
        /// Generates the evaluation notebook HTML preview with interactive columns.
        /// </summary>
        /// <param name="students">List of students with their evaluation records.</param>
        /// <param name="dynamicEvalCols">Dynamic column headers (e.g., Devoir 1, Controle 1, etc.)</param>
        /// <param name="stats">Class statistics footer values.</param>
        public static string GenerateAssessmentHtml(List<StudentRow> students, List<string> dynamicEvalCols, ClassStats stats)
        {
            var html = new StringBuilder();
            // This is an interpolated verbatim string, so literal CSS and script braces are
            // doubled and attribute quotes are written as two double quotes.
            html.Append($@"<!DOCTYPE html>
<html lang=""ar"" dir=""rtl"">
<head>
    <meta charset=""UTF-8"">
    <title>دفتر تقويم الفصل</title>
    <style>
        body {{
            font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;
            margin: 20px;
            background-color: #ffffff;
            color: #000000;
        }}
        .container {{
            max-width: 1200px;
            margin: 0 auto;
        }}
        .header-section {{
            display: flex;
            justify-content: space-between;
            align-items: center;
            margin-bottom: 15px;
            font-size: 16px;
            font-weight: bold;
        }}
        .header-item {{
            border: 1px solid #ccc;
            padding: 5px 15px;
            border-radius: 5px;
        }}
        table.evaluation-table {{
            width: 100%;
            border-collapse: collapse;
            text-align: center;
            font-size: 13px;
        }}
        table.evaluation-table th, table.evaluation-table td {{
            border: 1px solid #000000;
            height: 24px;
            padding: 2px;
        }}
        table.evaluation-table th {{
            background-color: #ffffff;
            font-weight: bold;
            vertical-align: middle;
        }}
        .vertical-text {{
            writing-mode: vertical-rl;
            transform: rotate(180deg);
            white-space: nowrap;
            padding: 10px 0;
            font-size: 11px;
            display: inline-block;
        }}
        .clickable-cell {{
            cursor: pointer;
            transition: background-color 0.2s;
        }}
        .clickable-cell:hover {{
            background-color: #f0f0f0;
        }}
        .bg-blue {{
            background-color: #d2e9f9 !important;
        }}
        .bg-yellow {{
            background-color: #fefed1 !important;
        }}
        .footer-stats {{
            margin-top: 20px;
            display: flex;
            justify-content: space-between;
            gap: 10px;
        }}
        .stat-box {{
            flex: 1;
            border: 1px solid #2e7d32;
            border-radius: 8px;
            padding: 6px 10px;
            text-align: center;
            font-weight: bold;
            font-size: 13px;
            background-color: #ffffff;
        }}
    </style>
    <script>
        function cellClicked(studentId, colName) {{
            // Directs the WebView to navigate to a mock URL with query parameters
            window.location.href = 'mauicall://click?student=' + encodeURIComponent(studentId) + '&column=' + encodeURIComponent(colName);
        }}
    </script>
</head>
<body>
<div class=""container"">
    <div class=""header-section"">
        <div class=""header-item"">دفتر تقويم الفصل : {Encode(stats.NotebookName)}</div>
        <div class=""header-item"">القسم : {Encode(stats.ClassName)}</div>
    </div>
    
    <table class=""evaluation-table"">
        <thead>
            <tr>
                <th rowspan=""2"" style=""width: 5%;"">الرقم</th>
                <th rowspan=""2"" style=""width: 25%;"">الاسم و اللقب</th>");

            // Continuous Assessment Colspan
            int evalCount = dynamicEvalCols.Count + 1;
            // The continuous-assessment header spans every dynamic column plus the average column:
            // three dynamic columns give colspan 4, and none still gives 1.
            html.Append($@"<th colspan=""{evalCount}"">التقويم المستمر</th>");

            // These four headers use rowspan 2, so the second header row holds only the dynamic
            // columns and the average.
            html.Append($@"
                <th rowspan=""2"" class=""bg-yellow"" style=""width: 6%;""><span class=""vertical-text"">الفرض 1</span></th>
                
                <th rowspan=""2"" style=""width: 6%;""><span class=""vertical-text"">الاختبار</span></th>
                <th rowspan=""2"" style=""width: 8%;""><span class=""vertical-text"">المعدل الفصلي للمادة</span></th>
                <th rowspan=""2"" style=""width: 15%;""><span class=""vertical-text"">الملاحظات</span></th>
            </tr>
            <tr>");

            // Dynamic columns headers
            foreach (var col in dynamicEvalCols)
            {
                html.Append($@"<th style=""width: 5%;""><span class=""vertical-text"">{Encode(col)}</span></th>");
            }

            html.Append($@"<th class=""bg-blue"" style=""width: 6%;""><span class=""vertical-text"">معدل التقويم المستمر</span></th>
            </tr>
        </thead>
        <tbody>");

            // Render Students
            foreach (var student in students)
            {
                html.Append("<tr>");
                html.Append($"<td>{Encode(student.Number)}</td>");
                html.Append($"<td style='text-align: right; padding-right: 8px;'>{Encode(student.Name)}</td>");

                foreach (var col in dynamicEvalCols)
                {
                    // TryGetValue leaves val null for a missing key, and ??= turns that into an
                    // empty string.
                    student.ContinuousAssessmentValues.TryGetValue(col, out var val);
                    val ??= string.Empty;
                    // StudentId is a Guid, so its text contains only hex digits and hyphens and is
                    // inserted as is; the column key goes through EncodeJsArg.
                    html.Append($"<td class='clickable-cell' onclick=\"cellClicked('{student.StudentId}', '{EncodeJsArg(col)}')\">{Encode(val)}</td>");
                }

                // Fixed cells send their property names as the column key, so whatever handles the
                // click must recognise these exact strings alongside the dynamic header texts.
                html.Append($"<td class='clickable-cell bg-blue' onclick=\"cellClicked('{student.StudentId}', 'ContinuousAssessmentAverage')\">{Encode(student.ContinuousAssessmentAverage)}</td>");
                html.Append($"<td class='clickable-cell bg-yellow' onclick=\"cellClicked('{student.StudentId}', 'Test1')\">{Encode(student.Test1)}</td>");
                html.Append($"<td class='clickable-cell' onclick=\"cellClicked('{student.StudentId}', 'Exam')\">{Encode(student.Exam)}</td>");
                // The term average cell has no click handler, so it cannot be selected from the
                // page.
                html.Append($"<td>{Encode(student.TermAverage)}</td>");
                html.Append($"<td class='clickable-cell' onclick=\"cellClicked('{student.StudentId}', 'Remarks')\">{Encode(student.Remarks)}</td>");

                html.Append("</tr>");
            }

            // Footer statistics are encoded like the cells, and an empty students list still
            // yields the full header and footer.
            html.Append($@"
        </tbody>
    </table>

    <div class=""footer-stats"">
        <div class=""stat-box"">أعلى معدل : {Encode(stats.MaxAverage)}</div>
        <div class=""stat-box"">أدنى معدل : {Encode(stats.MinAverage)}</div>
        <div class=""stat-box"">معدل القسم : {Encode(stats.ClassAverage)}</div>
        <div class=""stat-box"">أكبر من 10 : {Encode(stats.AboveTenCount)}</div>
        <div class=""stat-box"">أقل من 10 : {Encode(stats.BelowTenCount)}</div>
    </div>
</div>
</body>
</html>");

            return html.ToString();
        }
    }
}
