/*
 * Turns HTML into text: line breaks and block ends become newlines, other tags go, and entities
 * decode last so &lt;b&gt; stays text.
 */
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// HTML转纯文本
/// </summary>
public class HtmlToText
{
    public string Convert(string html)
    {
        //换行与块结尾转为换行
        string text = Regex.Replace(html, @"<br\s*/?>|</(p|div|li|tr|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
        //去掉其余标签
        text = Regex.Replace(text, "<[^>]*>", "");
        //实体解码
        return WebUtility.HtmlDecode(text);
    }
}
