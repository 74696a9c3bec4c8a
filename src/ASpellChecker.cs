/*
 * ASpellChecker: the spell check of a text box through GNU Aspell (the aspell program, in its
 * ispell pipe mode). Check asks, for each misspelt word, which suggestion replaces it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

public class ASpellChecker
{
    TextBox tb_;

    public ASpellChecker(TextBox tb)
    {
        tb_ = tb;
    }

    /// <summary>
    /// The misspelt words of the text, last first: their index in the text, the word and the
    /// suggestions.
    /// </summary>
    public static List<Tuple<int, string, string[]>> Misspelt(string text)
    {
        List<Tuple<int, string, string[]>> result = new List<Tuple<int, string, string[]>>();
        ProcessStartInfo si = new ProcessStartInfo("aspell", "-a --lang=en");
        si.UseShellExecute = false;
        si.RedirectStandardInput = si.RedirectStandardOutput = true;
        si.CreateNoWindow = true;
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        using (Process p = Process.Start(si))
        {
            p.StandardOutput.ReadLine();
            int lineStart = 0;
            foreach (string line in lines)
            {
                p.StandardInput.WriteLine("^" + line);
                p.StandardInput.Flush();
                string r;
                while ((r = p.StandardOutput.ReadLine()) != null && r.Length > 0)
                {
                    // "& word count offset: s1, s2" or "# word offset"; the offset counts the '^'
                    if (r[0] != '&' && r[0] != '#') continue;
                    string[] head = r.Split(':')[0].Split(' ');
                    string[] sugg = r[0] == '&' ? r.Substring(r.IndexOf(':') + 1).Split(new string[] { ", " }, StringSplitOptions.None) : new string[0];
                    for (int i = 0; i < sugg.Length; i++) sugg[i] = sugg[i].Trim();
                    result.Insert(0, Tuple.Create(lineStart + int.Parse(head[head.Length - 1]) - 1, head[1], sugg));
                }
                lineStart += line.Length + (text.Contains("\r\n") ? 2 : 1);
            }
            p.StandardInput.Close();
            p.WaitForExit();
        }
        return result;
    }

    public void Check()
    {
        List<Tuple<int, string, string[]>> words;
        try
        {
            words = Misspelt(tb_.Text);
        }
        catch (Exception e)
        {
            MessageBox.Show("The spell checker (aspell) cannot be run: " + e.Message);
            return;
        }
        string text = tb_.Text;
        foreach (Tuple<int, string, string[]> w in words)
        {
            Utils.Dialog.AskItem dlg = new Utils.Dialog.AskItem(w.Item3, "", "");
            dlg.Text = "Replace \"" + w.Item2 + "\" with";
            if (dlg.ShowDialog() == DialogResult.OK && dlg.Value != null)
                text = text.Substring(0, w.Item1) + dlg.Value + text.Substring(w.Item1 + w.Item2.Length);
        }
        tb_.Text = text;
        if (words.Count == 0) MessageBox.Show("No spelling errors found.");
    }
}
