/*
 * Checks for, downloads and installs updates for games and programs whose versions are stored in a
 * local SQLite database. The constructor kills other copies of itself and reads one command-line
 * switch: -u for silent install, -d for silent download, or none for manual mode. It then runs an
 * offline update from a local update folder if one exists. Window_Loaded asks the update server
 * which packages are newer than the database versions and collects their URLs in _fileToDownload.
 * A background job then downloads them, installs them, or both, depending on the mode. Installing
 * runs each package into C:\, then runs the .upd SQL scripts and reports the versions to the
 * server.
 */
using System;
using System.IO;
using System.Windows;
using log4net;
using System.Diagnostics;
using System.Threading;
using System.Net;
using VG_Util_Library;
using System.Threading.Tasks;
using System.Collections.Generic;
using IWshRuntimeLibrary;


namespace VG_Installer
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The logger is named after App, so entries from this window share the App logger's
        /// settings, which the constructor loads from config_log.xml.
        /// </summary>
        static readonly ILog myLog = LogManager.GetLogger(typeof(App));
        /// <summary>
        /// Holds the most recently started worker; each job runs on it as a low-priority background
        /// thread, which does not keep the process alive once the window closes.
        /// </summary>
        private Thread _job_thread = null;
        /// <summary>
        /// These batch files are started only if they exist: runS after an offline update,
        /// LicService after a silent install.
        /// </summary>
        private const string _runSBat = "C:\\VG_Play\\runS.bat";
        private const string _licServiceBat = "C:\\VG_Play\\LicService.bat";
        /// <summary>
        /// Target of the desktop shortcut made by DoLocalUpdateJob; it is copied from the update
        /// folder only when it is not already here.
        /// </summary>
        private const string _supremoPath = "C:\\VG_Play\\Supremo.exe";

        /// <summary>
        /// Runs only when a folder named update exists under the working directory. It runs the
        /// folder's scripts, extracts any of three known packages, places and links the executable,
        /// starts runS.bat, deletes the folder and closes the window. It is called from the
        /// constructor before InitializeComponent, so the close is queued through the dispatcher
        /// and runs when the message loop processes it.
        /// </summary>
        private void DoLocalUpdateJob()
        {
            if (Directory.Exists("update"))
            {
                myLog.Debug("Trovata cartella update. Eseguo aggiornamento forzato offline");
                // eseguo aggiornamento software forzato
                if (!_silentDownload)
                {
                    // lancio il metodo solo se non sono in modalità silent download
                    Close_VG_SW();
                }                
                // dal contenuto della cartella eseguo lo script di aggiornamento sql
                ExecuteScriptDB("update");
                // aggiorno se presente l'installer
                if (File.Exists("update\\Installer.exe"))
                {
                    ExtractFile("update\\Installer.exe");
                }
                // aggiorno se presente il servizio di licenza
                if (File.Exists("update\\LicService.exe"))
                {
                    // The old folder is removed before extraction, so files absent from the new
                    // package do not remain.
                    if( Directory.Exists("C:\\VG_Play\\Lic_Service"))
                        Directory.Delete("C:\\VG_Play\\Lic_Service", true);
                    ExtractFile("update\\LicService.exe");
                }
                // aggiorno se presente il servizio 
                if (File.Exists("update\\Service.exe"))
                {
                    if (Directory.Exists("C:\\VG_Play\\service"))
                        Directory.Delete("C:\\VG_Play\\service", true);
                    ExtractFile("update\\Service.Exe");
                }
                // se non esiste procedo con la copia supremo
                if ( !File.Exists(_supremoPath) && File.Exists("update/Supremo.exe"))
                {
                    File.Copy("update\\Supremo.exe", _supremoPath);
                }
                // crea shortcut per supremo
                if (File.Exists(_supremoPath))
                {
                    // prelevo percorso cartella desktop
                    object shDesktop = "Desktop";
                    // WshShell from the Windows Script Host COM library resolves the current
                    // user's Desktop folder; the shortcut is written again on every offline
                    // update.
                    WshShell shell = new WshShell();
                    string shortcutAddress = (string)shell.SpecialFolders.Item(ref shDesktop) + @"\Supremo.lnk";
                    // costruisco oggetto shortcut
                    IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutAddress);
                    shortcut.TargetPath = _supremoPath;
                    shortcut.Save();
                }
                // The batch is started without waiting for it to end.
                if (File.Exists(_runSBat))
                    Process.Start(_runSBat);
                // Deleting the folder makes each delivered update folder run only once.
                Directory.Delete("update", true);
                this.Dispatcher.BeginInvoke(new Action(() => { Close(); }));
            }
        }

        /// <summary>
        /// {0} receives the machine UID. The server answers with one line per package in the form
        /// name@version@url, or with NONE or KO.
        /// </summary>
        private string server_ask_upd = "http://updates.example/license/askUpd2.php?uid={0}";
        /// <summary>
        /// Downloads are saved here, and DoSilentUpdate installs from here; the folder is deleted
        /// after an install run that finds packages.
        /// </summary>
        private string update_folder_path = @"C:\VG_Play\Updates";
        /// <summary>
        /// Folder scanned for .upd scripts after packages are extracted.
        /// </summary>
        private string db_script_folder = @"C:\VG_Play\game\bin";
        private Version _dbVersion = new Version(1, 0, 0, 0);
        private bool _versionFound = false;

        private List<string> _dirToAvoid = new List<string>() { "PSTools", "Custom", "CheckLic" };

        /// <summary>
        /// Starts as the library's Unknown value and is replaced in the constructor by the machine
        /// UID that is sent with the update query.
        /// </summary>
        private string UID = Licence_Check.GetUID.Unknown;

        /// <summary>
        /// Set from the command line: -u sets _silentUpdate, -d sets _silentDownload, and anything
        /// else leaves both false, which is manual mode.
        /// </summary>
        private bool _silentUpdate = false;
        private bool _silentDownload = false;
        /// <summary>
        /// Checked once in the constructor; without a connection there is no server query, no
        /// download and no version confirmation.
        /// </summary>
        private bool _weHaveConnection = false;
        
        /// <summary>
        /// URLs of packages newer than the local versions. Window_Loaded fills it, the download
        /// jobs consume it, and in manual mode it is also the list box source.
        /// </summary>
        private List<string> _fileToDownload = new List<string>();

        public MainWindow()
        {
            // Kills every other process with this executable's name, so only one installer runs;
            // the current process is matched by Id and kept.
            Process[] lproc = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (lproc.Length >= 1)
            {
                foreach (var proc in lproc)
                {
                    if (proc.Id != Process.GetCurrentProcess().Id)
                        proc.Kill();
                }
            }
            // inizializzo log manager
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("config_log.xml"));
            myLog.Debug("Controllo parametri riga di comando");
            string[] args = Environment.GetCommandLineArgs();
            myLog.Debug("Loading args from command line");
            // Only an argument count of exactly two is examined, with args[0] being the program
            // path. For example, "Installer.exe -d" enables silent download, while "Installer.exe
            // -d -u" falls back to manual mode.
            if (args.Length > 1)
            {
                if (args.Length == 2)
                {
                    if (args[1] == "-u")//silent
                        _silentUpdate = true;
                    else if (args[1] == "-d")
                        _silentDownload = true;
                }
            }
            UID = Licence_Check.GetUID.Get_Machine_UID();
            _weHaveConnection = Net_Util.WeHaveConnection();
            if (_weHaveConnection)
            {
                // Its boolean result here only decides whether a log line is written.
                if (Updates_Util.CheckNewInstallation("Z00-VG_Installer"))
                {
                    myLog.Debug("Confermata installazione nuova versione");
                }
            }
            if (!_silentDownload)
            {
                myLog.Debug("Chiudo software VELVADOR");
                Close_VG_SW();
            }
            // The offline update runs before InitializeComponent, so it must not touch the
            // window's controls.
            DoLocalUpdateJob();
            InitializeComponent();
            // -d gives a minimized window with no install button, -u a normal window with the
            // button hidden, and manual mode shows the button.
            if (_silentDownload)
            {
                myLog.Debug("Modalità silent download");
                this.WindowState = WindowState.Minimized;
                btnInstall.Visibility = Visibility.Hidden;
            }
            else if (_silentUpdate)
            {
                myLog.Debug("Modalità silent update");
                this.WindowState = WindowState.Normal;
                btnInstall.Visibility = Visibility.Hidden;
            }
            else
            {
                myLog.Debug("Modalità manuale");
                this.WindowState = WindowState.Normal;
                btnInstall.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// chiude i software VG_Play e servizi vari
        /// </summary>
        public void Close_VG_SW()
        {
            // Every process with each listed name is killed; names with no running process are
            // skipped.
            FindAndKillProcess("AutoHideMouseCursor");
            FindAndKillProcess("Lic_Service");            
            FindAndKillProcess("VG_Play_Service");
            FindAndKillProcess("SensorX");
            FindAndKillProcess("WPF_viewer_3");
            FindAndKillProcess("Sensor_K2");
            FindAndKillProcess("Menu");
            FindAndKillProcess("Banner");
        }

        /// <summary>
        /// Process.Kill does not wait for exit, so a killed program may still be ending when the
        /// caller continues.
        /// </summary>
        private void FindAndKillProcess(string pname)
        {
            Process[] processes = Process.GetProcessesByName(pname);
            if (processes.Length >= 1)
            {
                foreach (var process in processes)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Runs after the window loads. With a connection, and unless in silent-update mode, it
        /// compares server versions with the local database and fills _fileToDownload. It then
        /// starts the silent job for the current mode, if there is one. In manual mode nothing more
        /// starts until the install button is clicked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {   
            if (_weHaveConnection && !_silentUpdate)
            {
                var dbAppVersion = GetLocalAppVersion();
                // Silent download keeps the window minimized and the button hidden.
                if (!_silentDownload)
                {
                    this.btnInstall.Visibility = Visibility.Visible;
                    this.WindowState = WindowState.Normal;
                }
                    
                try
                {
                    // One GET is sent per start, and the response is read line by line.
                    string uri = String.Format(server_ask_upd, UID);
                    WebRequest request = WebRequest.Create(uri);
                    request.Method = "GET";
                    WebResponse response = request.GetResponse();
                    Stream dataStream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(dataStream);
                    string responseFromServer = "";
                    while ( (responseFromServer = reader.ReadLine()) != null)
                    {
                        // NONE or KO stops the read; URLs gathered from earlier lines are kept.
                        if (responseFromServer == "NONE" || responseFromServer == "KO")
                            break;
                        try
                        {
                            string current = responseFromServer.Trim();
                            var nomeVersione = current.Split('@');
                            string appName = nomeVersione[0];
                            string versionServer = nomeVersione[1];
                            var versionServerSpl = versionServer.Split('.');
                            Version versionServerDec = new Version(
                                                (versionServerSpl.Length > 0 ? int.Parse(versionServerSpl[0]) : 0),
                                                (versionServerSpl.Length > 1 ? int.Parse(versionServerSpl[1]) : 0),
                                                (versionServerSpl.Length > 2 ? int.Parse(versionServerSpl[2]) : 0),
                                                (versionServerSpl.Length > 3 ? int.Parse(versionServerSpl[3]) : 0)
                            );
                            if (dbAppVersion.ContainsKey(appName) && dbAppVersion[appName].CompareTo(versionServerDec) < 0)
                            {
                                // devo aggiornare   
                                string fileToDownload = nomeVersione[2];
                                _fileToDownload.Add(fileToDownload);
                            }
                            else
                            {
                                Updates_Util.Confirm_Application_Version_Web(appName, versionServer);
                            }
                        }
                        catch (Exception err)
                        {
                            myLog.Error("Errore durante l'elaborazione delle informazioni della versione");
                            myLog.Error(err.Message);
                            myLog.Error(err.StackTrace);
                        }
                    }
                    reader.Close();
                    dataStream.Close();
                    response.Close();
                }
                catch (WebException err)
                {
                    myLog.Error("Errore durante la richiesta degli aggiornamenti al server");
                    myLog.Error(err.Message);
                }
                if( !_silentDownload && !_silentUpdate)
                    this.lboListaFile.ItemsSource = _fileToDownload;
            }
            // Silent update runs even without a connection because it installs files already on
            // disk; silent download without a connection has nothing to fetch and closes the
            // window.
            if( _silentUpdate)
            {
                this.btnInstall.IsEnabled = false;
                _job_thread = new Thread(DoSilentUpdate);
                _job_thread.IsBackground = true;
                _job_thread.Priority = System.Threading.ThreadPriority.Lowest;
                _job_thread.Start();
            } 
            else if(_silentDownload)
            {
                if (_weHaveConnection)
                {
                    this.btnInstall.IsEnabled = false;
                    _job_thread = new Thread(DoSilentDownload);
                    _job_thread.IsBackground = true;
                    _job_thread.Priority = System.Threading.ThreadPriority.Lowest;
                    _job_thread.Start();
                } else
                {
                    Close();
                }
            }

        }

        /// <summary>
        /// Merges name and version from the giochi and softwareVG tables into one dictionary keyed
        /// by name. Missing version parts become 0, so "2.1" becomes 2.1.0.0. A non-numeric part
        /// makes int.Parse throw, and so does a name that appears twice, through Dictionary.Add.
        /// </summary>
        private Dictionary<string, Version> GetLocalAppVersion()
        {
            Dictionary<string, Version> ret = new Dictionary<string, Version>();
            // apro connessione con database locale
            SqLite_Manager.Open_Connection();
            // SqLite_Manager keeps a shared static command and connection, so the command must be
            // set before each Execute_Query.
            SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand("select nome, version from giochi", SqLite_Manager.sql_con);
            System.Data.SQLite.SQLiteDataReader reader = SqLite_Manager.Execute_Query();
            // A null reader is treated as having no rows.
            while (reader != null && reader.Read())
            {
                string gioco = reader.GetString(0);
                string version = reader.GetString(1);
                var versionSpl = version.Split('.');
                Version versionDec = new Version(
                                        (versionSpl.Length > 0 ? int.Parse(versionSpl[0]) : 0),
                                        (versionSpl.Length > 1 ? int.Parse(versionSpl[1]) : 0),
                                        (versionSpl.Length > 2 ? int.Parse(versionSpl[2]) : 0),
                                        (versionSpl.Length > 3 ? int.Parse(versionSpl[3]) : 0)
                                        );
                ret.Add(gioco, versionDec);
            }
            SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand("select nome, version from softwareVG", SqLite_Manager.sql_con);
            reader = SqLite_Manager.Execute_Query();
            while (reader != null && reader.Read())
            {
                string gioco = reader.GetString(0);
                string version = reader.GetString(1);
                var versionSpl = version.Split('.');
                Version versionDec = new Version(
                                        (versionSpl.Length > 0 ? int.Parse(versionSpl[0]) : 0),
                                        (versionSpl.Length > 1 ? int.Parse(versionSpl[1]) : 0),
                                        (versionSpl.Length > 2 ? int.Parse(versionSpl[2]) : 0),
                                        (versionSpl.Length > 3 ? int.Parse(versionSpl[3]) : 0)
                                        );
                ret.Add(gioco, versionDec);

            }
            SqLite_Manager.Close_Connection();
            return ret;
        }

        /// <summary>
        /// Without a connection this does nothing; otherwise it sends each locally recorded name
        /// and version to the web service.
        /// </summary>
        private void Confirm_Application_Installed()
        {
            if (_weHaveConnection)
            {
                var dbAppVersion = GetLocalAppVersion();
                foreach (var appVer in dbAppVersion)
                {
                    myLog.Debug(String.Format("Conf {0}", appVer.Key));
                    Updates_Util.Confirm_Application_Version_Web(appVer.Key, appVer.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Runs the package itself with output folder C:\, the archive password option and -y, then
        /// waits for it to exit. It returns false when the file is missing or cannot be started.
        /// true means only that the process started and ended, because the exit code is not read.
        /// </summary>
        private bool ExtractFile(string filePath)
        {
            if (!File.Exists(filePath))
                return false;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(filePath, String.Format("-o\"{0}\" -pYOUR_ARCHIVE_PASSWORD -y", "C:\\"));
                psi.WindowStyle = ProcessWindowStyle.Minimized;
                var proc_result = Process.Start(psi);
                proc_result.WaitForExit();
                myLog.Debug( String.Format("Terminato {0}", filePath));
                return true;
            }
            catch (Exception)
            {
                myLog.Error("error executing the update");
                myLog.Error(filePath);
                return false;
            }
        }

        /// <summary>
        /// cerca all'intenro della cartella degli aggiornamenti file exe (Service, SensorX, Menu, Launcher, Ecc.)
        /// e li estrae
        /// ricerca tutti i file di script upd (sql script da eseguire per aggiornare il database)
        /// ed esegue gli script
        /// </summary>
        private void DoSilentUpdate()
        {
            myLog.Info("Inizio procedura instalazione");
            string installFiles = "*.exe";
            // Only top-level .exe files are installed, in GetFiles order. When there are none, no
            // scripts run and the folder stays.
            if (Directory.Exists(update_folder_path))
            {
                var files = Directory.GetFiles(update_folder_path, installFiles);
                if (files.Length > 0)
                {                    
                    myLog.Info("Estrazione file");
                    // eseguo estrazione file
                    foreach (var file in files)
                    {                        
                        myLog.Debug(String.Format("installazione {0}", file));
                        string full_path = Path.GetFullPath(file);
                        ExtractFile(full_path);
                        // This runs on the worker thread, so the list box is updated through
                        // Dispatcher.Invoke.
                        this.Dispatcher.Invoke(new Action(() => { this.lboListaFile.Items.Add(full_path); }));
                    }
                    myLog.Info("Estrazione file completata");
                    // Scripts run only after all packages are extracted; ExtractFile's result is
                    // ignored, so the folder is deleted either way.
                    ExecuteScriptDB(db_script_folder);
                    if ( Directory.Exists(update_folder_path))
                        Directory.Delete(update_folder_path, true);
                    Confirm_Application_Installed();
                    myLog.Info("Fine procedura installazione aggiornamenti");
                }
                
            }
            // Started whether or not anything was installed.
            if (File.Exists(_licServiceBat))
                Process.Start(_licServiceBat);
            this.Dispatcher.Invoke(new Action(() =>
            {
                // a lavoro finito chiudo le finestra
                Close();
            }));
        }

        /// <summary>
        /// Saves each queued URL into the updates folder, one at a time, then closes the window.
        /// Nothing is extracted here; DoSilentUpdate installs from the same folder. A download that
        /// fails with a WebException is skipped.
        /// </summary>
        private async void DoSilentDownload()
        {
            foreach( var httpFile in _fileToDownload)
            {
                string fileName = Path.GetFileName(httpFile);
                if (!Directory.Exists(update_folder_path))
                    Directory.CreateDirectory(update_folder_path);
                // For example, a URL ending in /Menu.exe is saved as C:\VG_Play\Updates\Menu.exe,
                // and two URLs with the same file name write to the same file.
                string destPathFile = String.Format(@"{0}\{1}", update_folder_path, fileName);
                await Download_File_Http(httpFile, destPathFile);
            }            
            this.Dispatcher.Invoke(new Action(() =>
            {
                // a lavoro finito chiudo le finestra
                Close();
            }));
        }

        /// <summary>
        /// Manual job behind the install button. It downloads and extracts each package in turn;
        /// the first failed download shows an error and closes the window without running scripts.
        /// After the last package it runs scripts, confirms versions, deletes the updates folder
        /// and reports completion.
        /// </summary>
        private async void DoDownloadAndInstall()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                downloadBar.Value = 0.0;
                completationBar.Value = 0.0;
                // completationBar counts finished packages from 0 up to the number of URLs;
                // downloadBar shows the current file's percentage and is reset after each file.
                completationBar.Maximum = _fileToDownload.Count;
            }));
            foreach (var httpFile in _fileToDownload)
            {
                string fileName = Path.GetFileName(httpFile);
                if (!Directory.Exists(update_folder_path))
                    Directory.CreateDirectory(update_folder_path);
                string destPathFile = String.Format(@"{0}\{1}", update_folder_path, fileName);                
                if (!await Download_File_Http(httpFile, destPathFile))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(String.Format("The download of {0} failed. The installer will now be closed.", fileName), "Job failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        Close();
                    }));
                    return;
                }
                // The extraction result is ignored, so a package that fails to run still advances
                // the bar.
                ExtractFile(destPathFile);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    downloadBar.Value = 0.0;
                    completationBar.Value += 1;
                }));
                
            }
            ExecuteScriptDB(db_script_folder);
            Confirm_Application_Installed();
            if (Directory.Exists(update_folder_path))
                Directory.Delete(update_folder_path, true);

            this.Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show("The software installation is complete. The installaer will now be closed.", "Job completed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // a lavoro finito chiudo le finestra
                Close();
            }));
        }

        
        /// <summary>
        /// Runs each .upd file in the folder as one command text over a single connection, in
        /// GetFiles order. A script that succeeds is deleted; a failed one is logged and kept, so
        /// it runs again on the next call with the same folder. GetFiles throws if the folder does
        /// not exist.
        /// </summary>
        private void ExecuteScriptDB(string download_Folder)
        {
            string script = "*.upd";
            myLog.Info("Esecuzione script di aggiornamento DB");
            var files = Directory.GetFiles(download_Folder, script);
            if (files.Length > 0)
            {
                // apro una connessione al database
                SqLite_Manager.Open_Connection();
                foreach (var file in files)
                {
                    myLog.Debug(String.Format("Esecuzione {0}", file));
                    // leggo il contenuto del file
                    string full_path = Path.GetFullPath(file);
                    StreamReader sr = new StreamReader(full_path);
                    string script_content = sr.ReadToEnd();
                    sr.Close();
                    myLog.Debug(String.Format("contenuto script \r\n{0}", script_content));
                    SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand(script_content, SqLite_Manager.sql_con);
                    if (!SqLite_Manager.Execute_No_Query())
                    {
                        myLog.Error(String.Format("Errore esecuzione {0}", file));
                        continue;
                    }
                    myLog.Debug("Script terminato");
                    // cancello il file
                    File.Delete(file);
                }                
                SqLite_Manager.Close_Connection();
                myLog.Info("Esecuzione script terminata");
            }
            else
            {
                myLog.Info("Nessun script di aggiornamento DB da eseguire");
            }
        }

        /// <summary>
        /// Returns true after a complete download. A WebException deletes any partial file and
        /// returns false; any other exception queues a window close and also returns false.
        /// </summary>
        private async Task<bool> Download_File_Http(string httpFile, string destPathFile)
        {
            try
            {
                myLog.Info("tryng to download file");
                myLog.Info(httpFile);
                using (WebClient client = new WebClient())
                {                    
                    // The bar is reset to 0 of 100 before each file, matching the 0-100
                    // ProgressPercentage values the handler writes.
                    this.Dispatcher.Invoke(new Action(() => { this.downloadBar.Value = 0.0; this.downloadBar.Maximum = 100.0; }));
                    // A new WebClient is made per file, so the handler is attached once per
                    // client.
                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    await client.DownloadFileTaskAsync(new Uri(httpFile), destPathFile);
                    return true;
                }
            } catch (WebException)
            {
                if (File.Exists(destPathFile))
                    File.Delete(destPathFile);
            }    
            catch (Exception)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Close();
                }));
            }
            return false;
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Invoke marshals the update to the UI thread, whichever thread raises the event.
            this.Dispatcher.Invoke(new Action(() => { this.downloadBar.Value = e.ProgressPercentage; }));
        }

        /// <summary>
        /// The button is disabled first, so one click starts only one job.
        /// </summary>
        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            this.btnInstall.IsEnabled = false;
            _job_thread = new Thread(DoDownloadAndInstall);
            _job_thread.IsBackground = true;
            _job_thread.Priority = System.Threading.ThreadPriority.Lowest;
            _job_thread.Start();
        }
    }
}
