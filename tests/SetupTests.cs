using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

public class SetupTests{
 /// <summary>
 /// Matches precomposed Hangul syllables, flagging labels left untranslated after switching to
 /// English.
 /// </summary>
 static readonly Regex hangul=new Regex("[가-힣]");

 /// <summary>
 /// Direct children only; nested controls are not found.
 /// </summary>
 static T[] All<T>(Control root) where T:Control{return root.Controls.OfType<T>().ToArray();}

 [Fact] public void StartShowsTheSetupInPortalBrandColours(){
  using(var form=new UnifiedSetup()){
   Assert.Contains(All<Label>(form),l=>l.Text=="포탈랩 시작하기");
   Assert.Equal(new[]{"이전 설치 삭제","동의하고 이 PC에 설치","기기 ID 재발급"},All<Button>(form).Select(b=>b.Text));
   var log=All<TextBox>(form).Single();
   Assert.True(log.ReadOnly&&log.Multiline);
   var picker=All<ComboBox>(form).Single();
   Assert.Equal(new object[]{"한국어","简体中文","Tiếng Việt","English"},picker.Items.Cast<object>());
   Assert.Equal(PortalBrand.Background,form.BackColor);
   Assert.Equal(PortalBrand.Surface,log.BackColor);
   Assert.All(All<Button>(form),b=>Assert.Equal(FlatStyle.Flat,b.FlatStyle));
  }
 }

 [Fact] public void PickerTranslatesEveryTextAndBack(){
  using(var form=new UnifiedSetup()){
   var picker=All<ComboBox>(form).Single();
   picker.SelectedIndex=3;
   Assert.Equal("PortalLab · Setup 2026.10.07.1",form.Text);
   Assert.Equal(new[]{"Remove old install","Agree and install on this PC","Reissue device ID"},All<Button>(form).Select(b=>b.Text));
   Assert.Equal(new[]{"언어 / Language"},All<Label>(form).Where(l=>hangul.IsMatch(l.Text)).Select(l=>l.Text));
   // T is static, so the picker on one form switches the shared translation, not just this form's
   // controls.
   Assert.Equal("[1/3] Checking setup files… PortalLab",PortalSetupLanguage.T("[1/3] 설치 파일 확인 중… 포탈랩"));
   picker.SelectedIndex=0;
   Assert.Equal("포탈랩 · 설치 2026.10.07.1",form.Text);
   Assert.Equal("기기 ID 재발급",All<Button>(form).Last().Text);
  }
 }

 [Fact] public void ExeCarriesThePayloadThatInstallRuns(){
  using(var stream=typeof(UnifiedSetup).Assembly.GetManifestResourceStream("SelteBex.Payload"))
  using(var zip=new ZipArchive(stream,ZipArchiveMode.Read))
   Assert.Contains(zip.Entries,e=>e.FullName=="InstallUnified.ps1");
 }

 [Fact] public void PickedLanguageIsSavedForTheInstalledTools(){
  var root=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString());
  using(var form=new UnifiedSetup()){
   var picker=All<ComboBox>(form).Single();
   // Save takes no language, so the picked one is held statically; the finally resets it to Korean
   // for other tests and removes the temp folder.
   try{
    // Index 2 is Tiếng Việt, stored as code "vi".
    picker.SelectedIndex=2;
    PortalSetupLanguage.Save(root);
    var saved=File.ReadAllText(Path.Combine(root,"seltebex-language.txt"));
    Assert.Equal("vi",saved);
    Assert.Contains(saved,PortalLocale.Codes);
   }finally{picker.SelectedIndex=0;Directory.Delete(root,true);}
  }
 }
}
