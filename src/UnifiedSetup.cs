using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;

internal class UnifiedSetup:Form{
 readonly Button install=new Button();
 readonly Button remove=new Button();
 readonly Button reset=new Button();
 readonly TextBox log=new TextBox();
 bool busy;
 [STAThread] static void Main(string[] args){
  bool first;
  // The Global prefix makes the single-instance check span all user sessions.
  using(var single=new Mutex(true,@"Global\SelteBex.UnifiedSetup",out first)){
   if(!first){PortalSetupLanguage.Show("포탈랩 설치가 이미 실행 중입니다.","포탈랩");return;}
   try{Application.EnableVisualStyles();
    var form=new UnifiedSetup();
    if(args.Length==1&&args[0]=="--reset-id")form.Shown+=async delegate{await form.ResetIdentity();};
    Application.Run(form);
  }finally{single.ReleaseMutex();}
 }}
 public UnifiedSetup(){
  Text="포탈랩 · 설치 2026.10.07.1";ClientSize=new Size(600,505);Font=new Font("Malgun Gothic",10);StartPosition=FormStartPosition.CenterScreen;
  Controls.Add(new Label{Text="포탈랩 시작하기",Location=new Point(24,22),AutoSize=true,Font=new Font("Malgun Gothic",22,FontStyle.Bold)});
  remove.Text="이전 설치 삭제";remove.SetBounds(415,25,160,38);remove.Click+=async delegate{if(busy)return;
  if(PortalSetupLanguage.Show(this,"재설치를 위해 이전 포탈랩 서비스와 자동 실행 등록을 삭제합니다.\n진행 중인 포탈랩 원격 연결이 끊길 수 있습니다.\n기기 ID·비밀번호, 설정 파일과 입력 드라이버는 보존합니다.\n완료 후 ‘이 PC에 설치’를 눌러 주세요.\n\n이전 설치를 삭제할까요?","이전 설치 삭제",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2)==DialogResult.Yes)await Install(true);};Controls.Add(remove);
  Controls.Add(new Label{Text="이 PC에 화면 공유와 입력 장치를 설치하고 재부팅 시 자동 시작합니다.\n설치에 동의하면 인증된 관리자가 추가 승인 없이 화면 보기·원격 조작,\n파일 전송·재부팅을 할 수 있습니다. 공유는 클라이언트에서 종료할 수 있습니다.\nWindows 10/11 64비트 · 설치할 PC의 인터넷 연결이 필요합니다.\n입력 장치용 시험 게시자 인증서를 신뢰하며, 부팅 설정은 변경하지 않습니다.",Location=new Point(26,78),Size=new Size(550,115)});
  install.Text="동의하고 이 PC에 설치";install.SetBounds(25,205,370,42);install.Click+=async delegate{await Install();};Controls.Add(install);
  reset.Text="기기 ID 재발급";reset.SetBounds(405,205,170,42);reset.Click+=async delegate{await ResetIdentity();};Controls.Add(reset);
  log.SetBounds(25,265,550,215);log.Multiline=true;log.ReadOnly=true;log.ScrollBars=ScrollBars.Vertical;Controls.Add(log);PortalSetupLanguage.Attach(this);PortalBrand.Dark(this);
  FormClosing+=(s,e)=>{if(busy)e.Cancel=true;};
 }
 /// <summary>
 /// Output lines arrive on process reader threads, so the append is marshalled to the UI thread; it
 /// is skipped once the form is gone.
 /// </summary>
 void Line(string value){if(!IsDisposed)BeginInvoke(new Action(()=>log.AppendText(PortalSetupLanguage.T(value)+Environment.NewLine)));}
 async Task ResetIdentity(){if(busy)return;
  if(PortalSetupLanguage.Show(this,"이 PC에 새 기기 ID와 6자리 비밀번호를 발급합니다.\n진행 중인 일반 원격 연결이 끊길 수 있습니다.\n새 번호와 비밀번호로 다시 연결해야 합니다.\n입력 드라이버와 다른 PC의 등록은 유지됩니다.\n\n재발급할까요?","기기 ID 재발급",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2)!=DialogResult.Yes)return;
  await Install(false,true);
 }
 async Task Install(bool cleanup=false,bool resetIdentity=false){if(busy)return;bool restart=false;busy=true;install.Enabled=false;remove.Enabled=false;reset.Enabled=false;log.Clear();
  try{
   // A fresh GUID folder per run keeps files from an earlier run out of this extraction.
   var root=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"SelteBex","Setup",Guid.NewGuid().ToString());
   Directory.CreateDirectory(root);
   // Inherited ACEs are dropped, not copied, so the staging folder grants access only to SYSTEM
   // and Administrators.
   var security=new DirectorySecurity();security.SetAccessRuleProtection(true,false);
   foreach(var sid in new[]{WellKnownSidType.LocalSystemSid,WellKnownSidType.BuiltinAdministratorsSid})security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid,null),FileSystemRights.FullControl,InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit,PropagationFlags.None,AccessControlType.Allow));
   new DirectoryInfo(root).SetAccessControl(security);
   Line("설치 파일 확인 중…");
   Line("복구 구성요소를 함께 준비합니다. 백업은 관리자 메뉴에서 시작하세요.");
   await Task.Run(()=>{using(var stream=GetType().Assembly.GetManifestResourceStream("SelteBex.Payload"))using(var zip=new ZipArchive(stream,ZipArchiveMode.Read)){
    // The trailing separator keeps a sibling folder such as "<root>x" from passing the prefix
    // test, so no archive entry can be written outside root.
    foreach(var entry in zip.Entries){var target=Path.GetFullPath(Path.Combine(root,entry.FullName));if(!target.StartsWith(root+Path.DirectorySeparatorChar,StringComparison.OrdinalIgnoreCase))throw new Exception("잘못된 설치 파일 경로");
     if(entry.FullName.EndsWith("/")){Directory.CreateDirectory(target);continue;}
     Directory.CreateDirectory(Path.GetDirectoryName(target));entry.ExtractToFile(target,true);
   }}});
   if(!cleanup){
    var setupDirectory=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"SelteBex","SetupApp");
    Directory.CreateDirectory(setupDirectory);new DirectoryInfo(setupDirectory).SetAccessControl(security);
    var setupPath=Path.Combine(setupDirectory,"SelteBex-Setup.exe");
    // When setup already runs from the Program Files copy, the copy is skipped; copying an
    // executable over itself would fail.
    if(!string.Equals(Path.GetFullPath(Application.ExecutablePath),setupPath,StringComparison.OrdinalIgnoreCase))File.Copy(Application.ExecutablePath,setupPath,true);
   }
   if(!cleanup)PortalSetupLanguage.Save(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"SelteBex"));
   // Cleanup takes precedence: ResetIdentity is passed only when cleanup is false.
   var startInfo=new ProcessStartInfo("powershell.exe","-NoProfile -NonInteractive -ExecutionPolicy Bypass -File \""+Path.Combine(root,"InstallUnified.ps1")+"\" -Payload \""+root+"\""+(cleanup?" -Action Cleanup":resetIdentity?" -Action ResetIdentity":""));
   startInfo.UseShellExecute=false;startInfo.CreateNoWindow=true;startInfo.RedirectStandardOutput=true;startInfo.RedirectStandardError=true;startInfo.StandardOutputEncoding=System.Text.Encoding.UTF8;startInfo.StandardErrorEncoding=System.Text.Encoding.UTF8;
   using(var process=new Process()){
    process.StartInfo=startInfo;
    process.OutputDataReceived+=(s,e)=>{if(e.Data!=null)Line(e.Data);};process.ErrorDataReceived+=(s,e)=>{if(e.Data!=null)Line(e.Data);};
    process.Start();process.BeginOutputReadLine();process.BeginErrorReadLine();
    // WaitForExit runs off the UI thread so the log keeps updating; with async reads it also waits
    // for redirected output to finish.
    await Task.Run(()=>process.WaitForExit());
    // The form closes only after a successful install or identity reset; a cleanup leaves it open
    // for the follow-up install.
    restart=process.ExitCode==0&&!cleanup;
    Line(process.ExitCode==0?cleanup?"이전 설치 등록을 삭제했습니다. ‘이 PC에 설치’를 눌러 주세요.":"설치가 완료되었습니다.":cleanup?"삭제를 완료하지 못했습니다. 위 안내를 확인하세요.":"설치가 완료되지 않았습니다. 위 내용을 확인하세요.");
   }
  } catch(Exception error){Line(error.Message);}finally{busy=false;install.Enabled=true;remove.Enabled=true;reset.Enabled=true;}
  // Close runs after finally has cleared busy, because the FormClosing handler cancels any close
  // while busy is true.
  if(restart)Close();
 }
}
