/*
 * Gives WinForms windows a dark theme, a logo and an auto-start toggle, and provides two
 * Korean-source translation helpers. PortalBrand.Dark attaches a form to PortalLocale before
 * theming it, so control text is translated and stays translated as text changes or controls are
 * added. PortalLocale reads the saved language code, loads a Base64 catalog from a resource and
 * translates by exact match or whole-word replacement; Set retranslates every attached control.
 * PortalSetupLanguage is a separate helper that keeps its language in memory, adds a picker that
 * rewrites remembered original texts, and Save writes the file name PortalLocale reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
/// <summary>
/// CopyText asks the clipboard to keep the data after exit and retries 5 times, 100 ms apart; a
/// busy clipboard raises ExternalException, and a non-STA thread raises ThreadStateException, each
/// ending in a message box.
/// </summary>
static class PortalBrand{public static readonly Color Background=Color.FromArgb(30,32,39);public static readonly Color Surface=Color.FromArgb(39,42,51);public static readonly Color Text=Color.FromArgb(232,231,239);public static readonly Color Accent=Color.FromArgb(197,178,237);public static void CopyText(string text){if(String.IsNullOrEmpty(text))return;try{Clipboard.SetDataObject(text,true,5,100);}catch(ExternalException){PortalLocale.Show("다른 프로그램이 클립보드를 사용 중입니다. 잠시 후 다시 복사해 주세요.","SelteBex",MessageBoxButtons.OK,MessageBoxIcon.Information);}catch(System.Threading.ThreadStateException){PortalLocale.Show("복사하지 못했습니다. 창을 다시 열고 시도해 주세요.","SelteBex");}}[DllImport("dwmapi.dll")]private static extern int DwmSetWindowAttribute(IntPtr window,int attribute,ref int value,int size);
/// <summary>
/// Recurses through the controls present now: text boxes and combo boxes get Surface and the rest
/// get Background. UseVisualStyleBackColor is cleared so the button colours actually show.
/// </summary>
public static void Theme(Control control){control.BackColor=control is TextBoxBase||control is ComboBox?Surface:Background;control.ForeColor=Text;Button b=control as Button;if(b!=null){b.UseVisualStyleBackColor=false;b.BackColor=Color.FromArgb(70,59,91);b.ForeColor=Text;b.FlatStyle=FlatStyle.Flat;b.FlatAppearance.BorderColor=Color.FromArgb(99,83,127);b.FlatAppearance.MouseOverBackColor=Color.FromArgb(89,73,116);}ComboBox c=control as ComboBox;if(c!=null)c.FlatStyle=FlatStyle.Flat;foreach(Control child in control.Controls)Theme(child);}
/// <summary>
/// Attach runs before Theme so text is translated once and the hooks are in place; if the handle
/// does not exist yet, the window attribute call waits for HandleCreated.
/// </summary>
public static void Dark(Form form){PortalLocale.Attach(form);Theme(form);try{form.Icon=Icon.ExtractAssociatedIcon(Application.ExecutablePath);}catch{}Action title=delegate{try{int enabled=1;DwmSetWindowAttribute(form.Handle,20,ref enabled,4);}catch{}};if(form.IsHandleCreated)title(); else form.HandleCreated+=delegate{title();};}
/// <summary>
/// Returns null when the resource is absent; the stream is left open because Image.FromStream needs
/// it for the image's lifetime.
/// </summary>
public static Image Logo(){Stream s=Assembly.GetExecutingAssembly().GetManifestResourceStream("SelteBex.Logo");return s==null?null:Image.FromStream(s);}
/// <summary>
/// The logo sits 105 px in from the right edge, and its top-right anchor keeps it there on resize.
/// BringToFront draws it over any overlapping control.
/// </summary>
public static void Apply(Form f){Dark(f);Image img=Logo();if(img!=null){PictureBox p=new PictureBox{Image=img,SizeMode=PictureBoxSizeMode.Zoom,Location=new Point(f.ClientSize.Width-105,8),Size=new Size(88,100),Anchor=AnchorStyles.Top|AnchorStyles.Right};f.Controls.Add(p);p.BringToFront();}}
/// <summary>
/// Both output streams are drained before WaitForExit so the hidden schtasks process cannot block
/// on a full pipe; exit code 0 means success.
/// </summary>
static int TaskCommand(string args){using(Process p=Process.Start(new ProcessStartInfo("schtasks.exe",args){UseShellExecute=false,CreateNoWindow=true,RedirectStandardOutput=true,RedirectStandardError=true})){p.StandardOutput.ReadToEnd();p.StandardError.ReadToEnd();p.WaitForExit();return p.ExitCode;}}
/// <summary>
/// The client UI name is checked as a scheduled task; any other name is checked as a value under
/// the current user's Run key.
/// </summary>
public static bool AutoStart(string name){if(name=="SelteBexClientUI")return TaskCommand("/Query /TN SelteBexClientUI")==0;using(RegistryKey k=Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))return k!=null&&k.GetValue(name)!=null;}
/// <summary>
/// /F replaces an existing task, and the escaped quotes keep a path with spaces intact. For other
/// names, DeleteValue with false does not throw when the value is missing.
/// </summary>
public static void AutoStart(string name,bool enabled){if(name=="SelteBexClientUI"){string args=enabled?"/Create /TN SelteBexClientUI /SC ONLOGON /IT /RL HIGHEST /F /TR \"\\\""+Application.ExecutablePath+"\\\"\"":"/Delete /TN SelteBexClientUI /F";if(TaskCommand(args)!=0)PortalLocale.Show("자동 실행 설정을 적용하지 못했습니다.","SelteBex");return;}using(RegistryKey k=Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))if(enabled)k.SetValue(name,"\""+Application.ExecutablePath+"\"");else k.DeleteValue(name,false);}
}
/// <summary>
/// Static fields initialise in textual order, and words needs catalog, so the order of these
/// declarations matters.
/// </summary>
static class PortalLocale {
/// <summary>
/// Index 0 is the source language; catalog columns 0 to 2 map to indices 1 to 3, hence the -1 in T.
/// </summary>
public static readonly string[] Codes={"ko","zh-CN","vi","en"};
static string current=Read();
static Dictionary<string,string[]> catalog=Load();
/// <summary>
/// Keys are tried longest first so a phrase beats its own prefix, and the lookarounds refuse a
/// match that touches another Hangul syllable.
/// </summary>
static Regex words=new Regex("(?<![가-힣])(?:"+String.Join("|",catalog.Keys.OrderByDescending(x=>x.Length).Select(Regex.Escape).ToArray())+")(?![가-힣])");
/// <summary>
/// Holds each control's source text and the last translation written, so a later outside text
/// change can be detected.
/// </summary>
static readonly Dictionary<Control,string[]> source=new Dictionary<Control,string[]>();
static readonly HashSet<Control> attached=new HashSet<Control>();
public static string Language{get{return current;}}
/// <summary>
/// Takes the first valid code found, checking the executable folder and then the common application
/// data folder. The BOM is trimmed because Set writes UTF-8 with one. The fallback is "ko".
/// </summary>
static string Read(){foreach(string root in new[]{AppDomain.CurrentDomain.BaseDirectory,Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"SelteBex")})try{string value=File.ReadAllText(Path.Combine(root,"seltebex-language.txt")).Trim('\uFEFF',' ','\r','\n');if(Codes.Contains(value))return value;}catch{}return "ko";}
/// <summary>
/// Each line holds four tab-separated Base64 fields: the Korean key, then translations in Codes
/// order. Lines with a wrong field count, bad Base64 or an empty key are skipped, and a later
/// duplicate key overwrites an earlier one.
/// </summary>
static Dictionary<string,string[]> Load(){Dictionary<string,string[]> result=new Dictionary<string,string[]>();using(Stream s=typeof(PortalLocale).Assembly.GetManifestResourceStream("SelteBex.UiLocales"))if(s!=null)using(StreamReader reader=new StreamReader(s))for(string line=reader.ReadLine();line!=null;line=reader.ReadLine()){string[] parts=line.Split('\t');if(parts.Length==4){try{string[] items=parts.Select(x=>Encoding.UTF8.GetString(Convert.FromBase64String(x))).ToArray();if(items[0].Length>0)result[items[0]]=items.Skip(1).ToArray();}catch(FormatException){}}}return result;}
/// <summary>
/// An exact match on the trimmed text keeps the surrounding whitespace: " X\n" becomes " " +
/// translation + "\n". For "vi", i is 2 - 1 = 1, the second translation column.
/// </summary>
public static string T(string text){if(current=="ko"||String.IsNullOrEmpty(text)||catalog.Count==0)return text;int i=Array.IndexOf(Codes,current)-1;string key=text.Trim();string[] translated;if(catalog.TryGetValue(key,out translated))return text.Substring(0,text.IndexOf(key))+translated[i]+text.Substring(text.IndexOf(key)+key.Length);return words.Replace(text,m=>catalog[m.Value][i]);}
/// <summary>
/// Unknown codes are ignored, and a failed write is swallowed. Iterating a copy lets the attached
/// set change during retranslation.
/// </summary>
public static void Set(string code){if(!Codes.Contains(code))return;current=code;try{File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"seltebex-language.txt"),code,Encoding.UTF8);}catch{}foreach(Control c in attached.ToArray())if(!c.IsDisposed)Translate(c);}
/// <summary>
/// If the current text differs from the last translation written, it is new source text. Otherwise
/// the stored original is retranslated, never the translated text.
/// </summary>
static void Translate(Control c){if(c is ComboBox||(c is TextBoxBase&&!((TextBoxBase)c).ReadOnly)||Equals(c.Tag,"no-translate"))return;string[] value;if(!source.TryGetValue(c,out value)||c.Text!=value[1])value=new[]{c.Text,c.Text};
// Setting Text fires TextChanged, which calls Translate again; the text then matches value[1], so
// nothing is assigned and the recursion stops.
value[1]=T(value[0]);source[c]=value;if(c.Text!=value[1])c.Text=value[1];}
/// <summary>
/// A control already in the set is skipped, so handlers are never added twice. ControlAdded covers
/// later children, and Disposed drops the dictionary entries.
/// </summary>
public static void Attach(Control c){if(!attached.Add(c))return;Translate(c);c.TextChanged+=delegate{Translate(c);};c.ControlAdded+=delegate(object s,ControlEventArgs e){Attach(e.Control);};c.Disposed+=delegate{attached.Remove(c);source.Remove(c);};foreach(Control child in c.Controls)Attach(child);}
/// <summary>
/// Bounds are saved first because growing the client area moves bottom-anchored controls; they are
/// restored afterwards.
/// </summary>
public static void Picker(Form form){int original=form.ClientSize.Height;Dictionary<Control,Rectangle> bounds=form.Controls.Cast<Control>().ToDictionary(c=>c,c=>c.Bounds);
form.ClientSize=new Size(form.ClientSize.Width,original+42);
foreach(KeyValuePair<Control,Rectangle> item in bounds)item.Key.Bounds=item.Value;
// Left never drops below 120. Items follow Codes order, and Translate skips combo boxes, so the
// native names stay as written.
ComboBox choice=new ComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Width=150,Left=Math.Max(120,form.ClientSize.Width-175),Top=original+7,Anchor=AnchorStyles.Bottom|AnchorStyles.Right};choice.Items.AddRange(new object[]{"한국어","简体中文","Tiếng Việt","English"});choice.SelectedIndex=Array.IndexOf(Codes,current);choice.SelectedIndexChanged+=delegate{Set(Codes[choice.SelectedIndex]);};
form.Controls.Add(new Label{Text="Language",AutoSize=true,Left=25,Top=original+10,Anchor=AnchorStyles.Bottom|AnchorStyles.Left});form.Controls.Add(choice);}
/// <summary>
/// Returns an empty string if either resource is missing. The runtime code comes last so the two
/// globals are defined before it runs.
/// </summary>
public static string WebScript(){Assembly a=typeof(PortalLocale).Assembly;using(Stream data=a.GetManifestResourceStream("SelteBex.UiJson"))using(Stream runtime=a.GetManifestResourceStream("SelteBex.UiRuntime")){if(data==null||runtime==null)return "";using(StreamReader dataReader=new StreamReader(data))using(StreamReader runtimeReader=new StreamReader(runtime))return "window.portalNativeLanguage='"+current+"';window.PortalLocaleData="+dataReader.ReadToEnd()+";"+runtimeReader.ReadToEnd();}}
/// <summary>
/// Only the message and title are translated; button captions stay as Windows renders them.
/// </summary>
public static DialogResult Show(string message){return MessageBox.Show(T(message));}public static DialogResult Show(string message,string title){return MessageBox.Show(T(message),T(title));}public static DialogResult Show(string message,string title,MessageBoxButtons buttons,MessageBoxIcon icon){return MessageBox.Show(T(message),T(title),buttons,icon);}public static DialogResult Show(string message,string title,MessageBoxButtons buttons,MessageBoxIcon icon,MessageBoxDefaultButton button){return MessageBox.Show(T(message),T(title),buttons,icon,button);}public static DialogResult Show(IWin32Window owner,string message){return MessageBox.Show(owner,T(message));}public static DialogResult Show(IWin32Window owner,string message,string title){return MessageBox.Show(owner,T(message),T(title));}public static DialogResult Show(IWin32Window owner,string message,string title,MessageBoxButtons buttons,MessageBoxIcon icon){return MessageBox.Show(owner,T(message),T(title),buttons,icon);}public static DialogResult Show(IWin32Window owner,string message,string title,MessageBoxButtons buttons,MessageBoxIcon icon,MessageBoxDefaultButton button){return MessageBox.Show(owner,T(message),T(title),buttons,icon,button);}}
/// <summary>
/// Starts at "ko" every time and never reads the saved file.
/// </summary>
static class PortalSetupLanguage {
static string language="ko";
static readonly string[] codes={"ko","zh-CN","vi","en"};
static Dictionary<string,string[]> Load(){using(Stream s=typeof(PortalSetupLanguage).Assembly.GetManifestResourceStream("SelteBex.SetupLanguages"))using(StreamReader r=new StreamReader(s))return new JavaScriptSerializer().Deserialize<Dictionary<string,string[]>>(r.ReadToEnd());}
static readonly Dictionary<string,string[]> texts=Load();
public static string Code{get{return language;}}
/// <summary>
/// An exact key returns its translation. Otherwise every key found anywhere in the text is
/// replaced, longest first, with no word-boundary check.
/// </summary>
public static string T(string text){if(text==null||language=="ko")return text;int i=Array.IndexOf(codes,language)-1;string[] exact;if(texts.TryGetValue(text,out exact))return exact[i];foreach(var item in texts.OrderByDescending(x=>x.Key.Length))text=text.Replace(item.Key,item.Value[i]);return text;}
public static void Save(string root){Directory.CreateDirectory(root);File.WriteAllText(Path.Combine(root,"seltebex-language.txt"),language,Encoding.UTF8);}
public static DialogResult Show(string text,string title){return MessageBox.Show(T(text),T(title));}
public static DialogResult Show(IWin32Window owner,string text,string title,MessageBoxButtons buttons,MessageBoxIcon icon,MessageBoxDefaultButton button){return MessageBox.Show(owner,T(text),T(title),buttons,icon,button);}
/// <summary>
/// Texts of every control are captured before the label and combo are added, so language changes
/// always start from the original Korean.
/// </summary>
public static void Attach(Form form){var original=new Dictionary<Control,string>();Action<Control> remember=null;remember=c=>{original[c]=c.Text;foreach(Control child in c.Controls)remember(child);};remember(form);
// Widens the client area to at least 760 px: a 600 px form gains 160, and a wider form gains
// nothing.
int extraWidth=Math.Max(0,760-form.ClientSize.Width);
// Only top-level controls move down 54 px. Controls wider than 300 px stretch, those starting
// right of 350 px shift right, and the rest keep their place.
foreach(Control c in form.Controls){c.Top+=54;if(c.Width>300)c.Width+=extraWidth;else if(c.Left>350)c.Left+=extraWidth;}
form.ClientSize=new Size(form.ClientSize.Width+extraWidth,form.ClientSize.Height+54);
Label label=new Label{Text="언어 / Language",AutoSize=true,Location=new Point(25,18)};
// Width is the client width minus 200, so the combo ends 25 px from the right edge.
ComboBox choice=new ComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Location=new Point(175,12),Width=FormWidth(form)-200,Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right};choice.Items.AddRange(new object[]{"한국어","简体中文","Tiếng Việt","English"});choice.SelectedIndex=0;
choice.SelectedIndexChanged+=delegate{language=codes[choice.SelectedIndex];foreach(KeyValuePair<Control,string> item in original)item.Key.Text=T(item.Value);};
// The picker stays enabled only while at least one remembered button is enabled.
foreach(Button button in original.Keys.OfType<Button>())button.EnabledChanged+=delegate{choice.Enabled=original.Keys.OfType<Button>().Any(b=>b.Enabled);};
// MinimumSize is set to the enlarged size, so the form cannot shrink below it.
form.Controls.Add(label);form.Controls.Add(choice);form.MinimumSize=form.Size;}
static int FormWidth(Form form){return form.ClientSize.Width;}
}
