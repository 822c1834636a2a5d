/*
 * Polls one configured mailbox over IMAP or POP3, or sweeps .eml files dropped into an Incoming
 * folder, and turns each message into a service-desk receipt that may create a ticket or attach to
 * an existing one. Initialize takes the reader id from the request data. Process then calls
 * ReadFromReader when that id is positive, or HandleFileSystem when it equals the incoming
 * constant. Downloaded messages are saved to a per-reader folder and deleted from the server.
 * ProcessEmailFile then filters them, builds a Receipt through ProcessEml, submits it and finally
 * moves the file into a log folder. The fields emailReader, partitionDefaults, ignoreSubjectList,
 * MaxFiles and messages are filled early in a run and read by the later steps, so readers and
 * defaults must be loaded before ProcessEml, FindIncident or the HTML helpers run.
 */
using System;
using System.Collections.Generic;
using System.IO; ////FileStream y Path
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml; ////XmlWriter
using System.Xml.Serialization;

using HtmlAgilityPack;

using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.ProcessEmail;

using Rebex;
using Rebex.Mail;
using Rebex.Mime;
using Rebex.Mime.Headers;
using Rebex.Net;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.IgnoreSubject;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.OrgServDesk;
using enums = ServiceDesk.Common.enums;

namespace ServiceDesk.ProcessEmail
  {
  public class HandleEmlReader : Pridavex.Application.GenericPluginBase
    {
    /// <summary>
    /// Cipher suites assigned to both the IMAP and POP3 clients, but only when the reader has
    /// UseSsl set; the enum value is a flag combination built from the numeric constant.
    /// </summary>
    private const TlsCipherSuite AllowedCipherSuites = (TlsCipherSuite)15001156;

    /// <summary>
    /// Localised status texts loaded at the start of Process. HandleIMAP, HandlePOP3,
    /// ProcessEmailFile and stripHtmlIntoText format their messages from it, so Process must set it
    /// before any of them runs.
    /// </summary>
    private Pridavex.Application.MessageMap messages;
    /// <summary>
    /// Parsed from the request in Initialize. A positive value names a reader record to poll. The
    /// incoming constant selects the Incoming-folder sweep instead.
    /// </summary>
    decimal EmailReaderId = 1;  // ID of email reader record to be imported
    /// <summary>
    /// Minutes, not milliseconds. The mail clients multiply it by 60000, so the value 3 becomes a
    /// Timeout of 180000 ms. Process can override it with the TIMEOUT_VALUE default of partition 1.
    /// </summary>
    int EmailTimeout = 3;   /* NOTE DEFAULT TIMEOUT IS NOW 3 MINS */
    /// <summary>
    /// Exclusive upper bound of the message loops, which start at sequence number 1. The value 100
    /// therefore reads at most messages 1 to 99 in one run.
    /// </summary>
    int MaxFiles = 100;
    /// <summary>
    /// Time of the last status heartbeat. ProcessEmailFile rewrites the reader status only when
    /// this is three or more minutes old, which limits the status writes during a long batch.
    /// </summary>
    DateTime dtLastUpdate = DateTime.Now; // OUT OF TIME BIT TO STOP NONE REAL OLD INCIDENTS GETING IN
    /// <summary>
    /// Defaults of the partition being processed. ReadFromReader sets them once per run,
    /// HandleFileSystem sets them per file, and ProcessEml, FindIncident and the HTML helpers read
    /// the PartitionID from them.
    /// </summary>
    private PartitionDefaults partitionDefaults;
    /// <summary>
    /// The reader that owns the current message. Login and reply addresses, the partition, the
    /// receipt mapping and the folder names all come from it.
    /// </summary>
    private EmailReader emailReader;

    List<string> FilesToProcess = new List<string>();
    /// <summary>
    /// Lowercased lines of the partition's ignore-subject setting. It stays null when nothing is
    /// configured, and then CheckIgnoreSubjectList never matches.
    /// </summary>
    List<string> ignoreSubjectList;

    /// <summary>
    /// The request data must hold a decimal reader id. It is parsed and then blanked. A parse
    /// failure is logged and returns false before base.Initialize runs.
    /// </summary>
    public override bool Initialize()
      {
      try
        {
        EmailReaderId = decimal.Parse(hermes.MTTransaction.Request.Data);
        hermes.MTTransaction.Request.Data = "";
        }
      catch (Exception ex)
        {
        CommonFunctions.LogException(1, ex, "Error deserializing request '{0}'", hermes.MTTransaction.Request.Data);
        return false;
        }
      base.Initialize();
      return true;
      }

    /// <summary>
    /// Loads the message texts and the timeout, then dispatches on EmailReaderId. locationStr
    /// records the last step reached, so a logged exception shows how far the run got. The
    /// exception is logged against the reader's partition when one is loaded, otherwise against
    /// partition 1. The method returns true even after a failure.
    /// </summary>
    public override bool Process()
      {
      string locationStr = "EmlReader.Process";
      try
        {
        messages = new Pridavex.Application.MessageMap("MailReaderErrors.xml", hermes.HermesHeader.langId);
        // The timeout default is always read from partition 1. When there is no record, the field
        // keeps its value of 3 minutes.
        DataRecord dt = DefaultsDataProvider.GetDefault(1, enums.defaults.TIMEOUT_VALUE);
        if (dt != null)
          EmailTimeout = dt.FindValue<int>("value", EmailTimeout);
        locationStr = "EmlReader.Process: GotMessages";


        // The incoming branch is reached only when the id is not positive, so the PROCESSINCOMING
        // constant can only select it if it is zero or negative.
        if (EmailReaderId > 0)
          {
          locationStr = "EmlReader.Process: EmailReaderId > 0 ";
          ReadFromReader();
          locationStr = "EmlReader.Process: ReadFromReader done ";
          // The status update takes only the id here, after a completed read pass.
          // ProcessEmailFile writes the timed heartbeat form during the pass.
          ProcessEmailDataProvider.UpdateEmailReaderStatus(EmailReaderId);
          locationStr = "EmlReader.Process: UpdateEmailReaderStatus Done";
          }
        else if (EmailReaderId == CommonStrings.PROCESSEMAIL_INCOMING)
          {
          locationStr = "EmlReader.Process: Process Incoming ";
          HandleFileSystem();
          locationStr = "EmlReader.Process: HandleFileSystem Done ";
          // After the Incoming sweep, the PROCESSINCOMING default of partition 1 is written.
          DefaultsDataProvider.AddEditDefault(1, "", enums.defaults.PROCESSINCOMING, "Process Incoming Emails");
          locationStr = "EmlReader.Process: Update Done ";
          }

        }
      catch (Exception ex)
        {
        decimal partitionID = 1;
        if (emailReader != null)
          partitionID = emailReader.PartitionId;
        CommonFunctions.LogException(partitionID, ex, locationStr);
        }
      return true;
      }

    /// <summary>
    /// Sweeps Incoming under MailLogFileDirectory. Each .eml file is loaded, and the first To
    /// address that matches a reader's login or reply address (ignoring case) chooses the reader.
    /// Without a match, a reader is built from the first loaded reader's id. The file is then
    /// processed as a non-reader message and deleted, or renamed when deletion keeps failing. An
    /// error in one file is logged and the loop goes on to the next file.
    /// </summary>
    internal void HandleFileSystem()
      {
      DirectoryInfo dir = new DirectoryInfo( Path.Combine( Common.MailLogFileDirectory, "Incoming" ) );
      if ( dir == null || !dir.Exists )
        return;

      // Readers and partition defaults are loaded once for the whole sweep, not once per file.
      List<EmailReader> emailReaders = Common.LoadAllEmailReaders( -1 );
      Dictionary<decimal, PartitionDefaults> parDefaults = Common.LoadPartitionDefaults();

      string fileToDelete = "";

      foreach ( FileInfo file in dir.GetFiles( "*.eml" ) )
        {
        try
          {
          // The message is loaded before the reader lookup because its To addresses decide which
          // reader and partition it belongs to.
          MailMessage message = new MailMessage();
          message.Load( file.FullName );

          // Find the Reader before and partition defaults...
          foreach ( MailAddress addr in message.To )
            {
            try
              {
              // A match on either HostLoginName or HostReply counts, case-insensitively. The loop
              // breaks at the first To address that finds a reader.
              emailReader = emailReaders.Find( inx => string.Compare( addr.Address, inx.HostLoginName, true ) == 0 || string.Compare( addr.Address, inx.HostReply, true ) == 0 );
              if ( emailReader != null )
                break;
              }
            catch ( Exception )
              {

              }
            }
          // Fallback when no To address matched. The constructed reader takes the file path, the
          // first To address (or an empty string when To is empty), 1, and the Id of the first
          // loaded reader.
          if ( emailReader == null && emailReaders.Count > 0 )
            {
            decimal readerId = emailReaders[0].Id;
            emailReader = new EmailReader( file.FullName, true, message.To.Count > 0 ? message.To[0].Address : "", 1, readerId );
            CommonFunctions.LogInfo( PartitionID, "'{0}' - Unable to locate mail.To address in '{1}' : Using ReaderId '{2}' PartitionId '{3}'", file.FullName, MailAddressCollectionToString( message.To ), emailReader.Ref, emailReader.PartitionId );
            }
          // This is reached only when the reader list is empty, so the file fails with an error
          // that is logged by the outer catch.
          if ( emailReader == null )
            throw new ApplicationException( "No Email Readers have been configured" );

          // When the partition has no loaded defaults, a new PartitionDefaults for that partition
          // is created, so later reads of PartitionID still work.
          if ( !parDefaults.TryGetValue( emailReader.PartitionId, out partitionDefaults ) )
            {
            CommonFunctions.LogInfo( PartitionID, "'{0}' - Unable to PartitionDefaults' : Creating from ReaderId '{1}' PartitionId '{2}'", file.FullName, emailReader.Ref, emailReader.PartitionId );
            partitionDefaults = new PartitionDefaults( emailReader.PartitionId );
            }

          fileToDelete = file.FullName;

          // With bFromReader false, ProcessEmailFile deletes any earlier receipt with the same
          // Message-ID instead of skipping the message as a duplicate. It also leaves the file
          // where it is, so this method removes the file itself.
          this.ProcessEmailFile( message, file.FullName, false );
          // Up to three delete attempts. The first two failures sleep one second each, and only
          // the third failure is logged.
          for ( int k = 0; k < 3; k++ )
            {
            try
              {
              File.Delete( fileToDelete );
              break;
              }
            catch ( Exception ex )
              {
              if ( k == 2 )
                CommonFunctions.LogException( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, ex, "Exception deleteing file in Incoming folder: '{0}'", fileToDelete );
              else
                Thread.Sleep( 1000 );
              }
            }
          // If the file still exists after the retries, it is renamed to name.eml.Done, which the
          // *.eml filter of the next sweep does not match.
          if ( File.Exists( fileToDelete ) )
            File.Move( file.FullName, file.FullName + ".Done" );

          }
        catch ( Exception ex )
          {
          CommonFunctions.LogException( ServiceDeskLogs.EMAIL, this.Partition, ex, "Exception handling eml file in Incoming Folder: '{0}'", fileToDelete );
          Common.LogStr( "Exception Caught '{0}' {1}", ex.Message, ex.StackTrace );
          }
        }
      }

    /// <summary>
    /// Handles any existing messages persisted on local file system.
    /// </summary>
    internal void HandleInMsgFolder()
      {
      // Reprocesses .eml files left in this reader's InMsg folder, the folder SaveEmailMessage
      // writes to, such as files kept back for a timeout retry. Only files last written at least
      // one poll interval ago are taken. Newer ones wait for a later run.
      DirectoryInfo dir = new DirectoryInfo( Path.Combine( Common.InMsgMailLogFileDirectory, emailReader.Id.ToString() ) );
      if ( !dir.Exists )
        return;

      string eName = "";

      // The poll frequency is read as a string default. A missing record or a non-integer value
      // falls back to 30 minutes.
      DataRecord df = DefaultsDataProvider.GetDefault( base.PartitionID, enums.defaults.POLL_FREQUENCY );
      int iPollFreq;
      if ( df != null )
        {
        string val = df.FindValue<string>( "value", "30" ); // old default value
        if ( !int.TryParse( val, out iPollFreq ) )
          iPollFreq = 30;
        }
      else
        iPollFreq = 30;

      TimeSpan minsToCheck = TimeSpan.FromMinutes( iPollFreq );
      // With 30 minutes, a file written 10 minutes ago is skipped, and one written 45 minutes ago
      // is processed.
      DateTime cutoffTime = DateTime.Now.Subtract( minsToCheck );

      foreach ( FileInfo file in dir.GetFiles( "*.eml" ) )
        {
        try
          {
          if ( file.LastWriteTime <= cutoffTime )
            {
            eName = file.FullName;
            // With bFromReader true, a known Message-ID is skipped as a duplicate, and the file is
            // moved to the log folder afterwards unless a retry was requested.
            this.ProcessEmailFile( file.FullName, true );
            }
          }
        catch ( Exception ex )
          {
          CommonFunctions.LogException( ServiceDeskLogs.EMAIL, base.Partition, ex, "Exception handling email HandleInMsgFolder '{0}'", eName );
          Common.LogStr( "Exeception Caught '{0}' {1}", ex.Message, ex.StackTrace );
          }
        }
      }

    /// <summary>
    /// Retrieves incoming email.
    /// </summary>
    private void ReadFromReader()
      {
      try
        {
        // Loads the reader record for EmailReaderId. When there is no record, the run ends without
        // any status change.
        DataRecord reader = ProcessEmailDataProvider.GetEmailReader( EmailReaderId);
        if (reader == null)
          return;
        emailReader = new EmailReader( reader );

        // Partition defaults must be loaded before LoadIgnoreSubjectList, which reads emailReader,
        // and before anything that uses partitionDefaults.PartitionID.
        partitionDefaults = Common.LoadPartitionDefaults( emailReader.PartitionId );
        LoadIgnoreSubjectList(); // must be after partition defaults*********


        // Check to see if email logging is enabled and if so define a log file
        bool bIsEmailLogging = CommonFunctions.IsEmailLogging( emailReader.PartitionId );
        // The log path is the mail log directory, a separator, the reader id and a timestamp. For
        // reader 7 it takes the form 7-yyyy-MM-dd HHmmss.txt. The directory is created even when
        // logging is off, but the file is only used when it is on.
        string logFileName = string.Empty;
        string mailDir = Common.RebexMailLogFileDirectory;
        if ( !Directory.Exists( mailDir ) )
          Directory.CreateDirectory( mailDir );
        logFileName = string.Format( @"{0}{1}{3}-{2:yyyy-MM-dd HHmmss}.txt", mailDir, Path.DirectorySeparatorChar,
          DateTime.Now, emailReader.Id );

        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, emailReader.PartitionId, "Checking host '" + emailReader.HostName + "' (user '" + emailReader.HostLoginName + "') for email" );

        //handle any existing messages persisted on local file system first.
        HandleInMsgFolder();

        // Get number of messages to process
        reader = DefaultsDataProvider.GetDefault(1, enums.defaults.MAX_MESSAGES);
        if ( reader != null )
          MaxFiles = reader.FindValue<int>( "value", 100 );

        if (emailReader.IsIMAP)
          {
          this.HandleIMAP(bIsEmailLogging, logFileName);
          }
        else
          {
          this.HandlePOP3(bIsEmailLogging, logFileName);
          }
        }
      catch (Exception ex)
        {
        // Any failure in loading, the folder sweep or the protocol handler ends up here and is
        // logged against the reader's partition and Ref.
        CommonFunctions.LogException(emailReader.PartitionId, ex, "Error processing reader : '{0}'", emailReader.Ref);
        }
      }

    /// <summary>
    /// Loads the .eml from disk into a MailMessage and hands it to the overload that does the work.
    /// </summary>
    private void ProcessEmailFile(string EmlFileName, bool bFromReader)
      {
      // Initialize a Rebex MailMessage object
      var mail = new MailMessage();
      mail.Load( EmlFileName );
      this.ProcessEmailFile( mail, EmlFileName, bFromReader );
      }


    /// <summary>
    /// Runs one message through filtering and submission. The subject is decoded, and the reader
    /// heartbeat is refreshed when it is stale. Ignored subjects are skipped. Reader messages with
    /// a known Message-ID are skipped as duplicates, while non-reader messages have their old
    /// receipt deleted first. A message sent from the reader's own address is rejected. Otherwise
    /// the receipt is built, stored under the receipt's partition, and passed to ProcessReceipt.
    /// Finally, reader files are moved to the log folder, with .ERROR added on failure.
    /// </summary>
    private void ProcessEmailFile(MailMessage mail, string EmlFileName, bool bFromReader)
      {

      bool bOKToAddToDB = true;
      string subject = mail.Subject;
      string incMatchRef = string.Empty;
      string incMatchID = string.Empty;

      // An empty subject becomes "(No Subject)". Otherwise MIME encoded-words are decoded, so the
      // ignore check compares readable text.
      if (string.IsNullOrEmpty(subject))
        subject = "(No Subject)";
      else
        subject = MimeHeader.DecodeMimeHeader(subject);
      // Notify of current state
      try
        {
        // Three-minute throttle. With the last update at 10:00, a message at 10:02 writes nothing,
        // and one at 10:03 writes the status and resets dtLastUpdate.
        TimeSpan tstart = TimeSpan.FromMinutes(3);
        DateTime dtStart = DateTime.Now.Subtract(tstart);
        if ( dtLastUpdate <= dtStart )
          {
          dtLastUpdate = DateTime.Now;
          DateTime? dt = new DateTime?(dtLastUpdate );
          ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, dt);
          }
        }
      catch (Exception ex)
        {
        CommonFunctions.LogException(emailReader.PartitionId, ex, "Error updating reader status");
        }
      string RecepitID;
      // RecepitID receives the ignore entry that matched, and it only appears in the log. A
      // matched subject blocks adding to the database, but the file is still moved afterwards.
      if (CheckIgnoreSubjectList(subject, out RecepitID))
        {
        CommonFunctions.LogInfo(ServiceDeskLogs.EMAIL, emailReader.PartitionId, "Email from '{0}' contains a subject '{1}' that is banned '{3}'. File Name: {2}", mail.From.Count>0 ? mail.From[0].DisplayName : "", subject, EmlFileName, RecepitID);
        bOKToAddToDB = false; // prevents from being added to the database
        }
      else if (!bFromReader)
        {
        // Non-reader (Incoming folder) messages remove any receipt stored under the same
        // Message-ID before it is added again. A failure here is logged and does not stop the
        // message.
        try
          {
          if (mail.MessageId != null)
            {
            string dMessageId = mail.MessageId.ToString();
            ProcessEmailDataProvider.DelSDReceipt( dMessageId );
            }
          }
        catch (Exception ex)
          {
          CommonFunctions.LogException(emailReader.PartitionId, ex, "Error deleting receipt");
          }
        }
      else if (mail.MessageId != null && ProcessEmailDataProvider.DuplicateMessageId( mail.MessageId.ToString(), out incMatchRef, out incMatchID))
        {
        CommonFunctions.LogDebug(ServiceDeskLogs.EMAIL, emailReader.PartitionId, "Duplicate message ID '{0}' retrieved from {1}", mail.MessageId.Id, mail.From.Count > 0 ? mail.From[0].DisplayName : "");
        bOKToAddToDB = false;
        }

      bool bMessageSaveError = false;
      bool bRetry = false;

      // ONLY ADD TO DB ITS Ok TO
      if (bOKToAddToDB)
        {
        // CHECK FOR LOOP
        if (MailAddressCollectionContains(emailReader, mail.From))
          {
          CommonFunctions.LogError(ServiceDeskLogs.EMAIL, emailReader.PartitionId, "The sender and recipient are the same and will be ignored.  See file '{0}'", EmlFileName);
          bMessageSaveError = true;
          }
        else // process incoming mail
          {
          var receipt = ProcessEml( mail, EmlFileName );

          // incMatchID decides below whether a new receipt transaction is created or the existing
          // receipt id is reused.
          receipt.ReuseIncidentId = incMatchRef;
          receipt.SDEmailConfigureFK = emailReader.Id;
          receipt.SDEmailConfigureFKSpecified = true;
          // The receipt mapping is copied only when the reader has one, and the Specified flag
          // tells the serializer that the value is present.
          if ( emailReader.ReceiptId != null )
            {
            receipt.KProcReceiptMapFK = emailReader.ReceiptId.Value;
            receipt.KProcReceiptMapFKSpecified = true;
            }
          string receiptId = incMatchID;
            /* avoid duplicates or teh table receits and incidentsd */
          try
            {
            // The plugin partition and the transaction header are switched to the receipt's
            // partition, so the receipt transaction and ticket creation run there. Both are
            // restored after ProcessReceipt returns.
            decimal thisPartitionID = PartitionID;
            base.PartitionID = receipt.PartitionID;
            hermes.HermesHeader.PartitionId = PartitionID.ToString();
            if (incMatchID.IsNullOrEmpty())
              {
              // A new receipt is added through the tAddReceipt transaction, and its primary
              // uniqueId becomes the id that ProcessReceipt updates with the ticket number.
              var ctr = base.CreateTransaction("ServiceDesk\\tAddReceipt.xml", receipt);
              receiptId = ctr.RecordPrimary.uniqueId;
              }
            // A false result, including cancelled ticket creation, marks a save error. bRetry is
            // set only for timeouts.
            if (!ProcessReceipt( receipt, receiptId, out bRetry ))
              {
              bMessageSaveError = true;
              }
            base.PartitionID = thisPartitionID;
            hermes.HermesHeader.PartitionId = thisPartitionID.ToString();
            }
          catch (Exception ex)
            {
            CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex, "Error handling Receipt.  See file '{0}'", EmlFileName);
            bMessageSaveError = true;
            }
          }
        }
        //move the file to a different directory after done.
      if (bFromReader && !bRetry)
        {
        string logDir = Common.MailLogFileDirectory;
        // Partition 1 logs to the root of the log directory, and other partitions go to a
        // subfolder named after their id, for example ...\5 for partition 5.
        if ( emailReader.PartitionId != 1)
          logDir += @"\" + emailReader.PartitionId;
        if ( !Directory.Exists( logDir ) )
          Directory.CreateDirectory( logDir );

        FileInfo fi = new FileInfo(EmlFileName);
        string newFile = Path.Combine( logDir, fi.Name );
        if ( bMessageSaveError )
          newFile += ".ERROR";

        // Up to three move attempts. An existing target is deleted first so the move does not fail
        // on a name clash. A failed attempt sleeps one second and continues, a success breaks out,
        // and only the third failure is logged.
        for (int j = 0; j < 3; j++)
          {
          try
            {
            if (File.Exists(newFile))
              File.Delete(newFile);
            File.Move(EmlFileName, newFile);
            }
          catch (Exception ex)
            {
            if (j == 2)
              CommonFunctions.LogException(Partition, ex, "Move File Error");
            else
              System.Threading.Thread.Sleep(1000);
            continue;
            }
          break;
          }
        }

      }

    private void HandleIMAP(bool IsEmailLogging, string LogFileName)
      {
      // Connects to the reader's IMAP host, logs in and reads INBOX by sequence number, up to
      // MaxFiles-1 messages. Each message is saved to disk, marked deleted on the server and then
      // processed. Purge and Disconnect in the finally block end the session even after errors.
      Imap imapClient = new Imap();

      // Get the time out value - if not set use then set value.
      try
        {
        // EmailTimeout minutes are converted to milliseconds. If the setter throws, 30 minutes is
        // used instead.
        imapClient.Timeout = EmailTimeout*60*1000;
        }
      catch
        {
        imapClient.Timeout = 30*60*1000;
        }

      // If we are doing logging create a FileLogWriter for logging.
      if (IsEmailLogging)
        imapClient.LogWriter = new FileLogWriter(LogFileName, Rebex.LogLevel.Debug);

      SslMode SSL_TYPE;
      if (emailReader.UseSsl)
        {
        // With SSL on, port 143 uses explicit TLS (an upgrade of the plain connection) and any
        // other port uses implicit TLS from the start.
        SSL_TYPE = (emailReader.HostPort == 143 ? SslMode.Explicit : SslMode.Implicit);
        imapClient.Settings.SslAllowedSuites = AllowedCipherSuites;
        }
      else
        SSL_TYPE = SslMode.None;

      // Start with the Host
      bool secondAttempt = false;
      bool isConnected = false;

      try
        {
        // Try to connect to server
        try {
          imapClient.Connect( emailReader.HostName, emailReader.HostPort, SSL_TYPE );
          isConnected = true;
        } catch(Exception exc) {
          Common.LogStr("IMAP CONNECTION ATTEMPT FAILED : "+exc.Message);
          // Only this exact TLS ProtocolVersion failure gets a second attempt. The client
          // disconnects and the mode is inverted (port 143 becomes Implicit, other ports become
          // Explicit) before the reconnect below. Any other connect error is rethrown and reported
          // as ConnectFailed.
          if (exc.Message.Equals("Fatal error 'ProtocolVersion' has been encountered on the local connection end."))
                    {
            imapClient.Disconnect();
            SSL_TYPE = (emailReader.HostPort != 143 ? SslMode.Explicit : SslMode.Implicit);
            } else {
            throw exc;
            }
          }
        if (!isConnected) {
          imapClient.Connect( emailReader.HostName, emailReader.HostPort, SSL_TYPE );
          }
        // From here on a failure is a login failure, so the catch reports LoginFailed instead of
        // ConnectFailed.
        secondAttempt = true;
        // Authenticate to server
        imapClient.Login( emailReader.HostLoginName, emailReader.HostLoginPassword );
        }
      catch (Exception ex)
        {
        Common.LogStr( "Logon Exeception {0}", ex );
        string imapex = string.Format("ImapException: {0}", ex.Message);
        string rCallInfo;
        if (secondAttempt)
          rCallInfo = string.Format(messages.GetMessage("LoginFailed"), emailReader.HostName, imapex);
        else
          rCallInfo = string.Format(messages.GetMessage("ConnectFailed"), emailReader.HostName, ex.Message);
        // The formatted failure is stored as the reader status. The client is then disconnected
        // and no mail is read in this run.
        ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, rCallInfo);
        CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex.ToString());
        imapClient.Disconnect();
        return;
        }

      // We are authenticated so we can loop through getting messages
      try
        {
        if (imapClient.IsAuthenticated)
          {
          string fldr = "INBOX";
          imapClient.SelectFolder( fldr );
          imapClient.Search(ImapSearchParameter.All);

          // i is the IMAP sequence number. A null info ends the loop early when fewer messages
          // exist.
          for (int i = 1; (i < MaxFiles); i++)
            {
            try
              {
              // Get message and display it
              ImapMessageInfo info = imapClient.GetMessageInfo(i, ImapListFields.All);
              if (info == null)
                break;

              MailMessage imsg = imapClient.GetMailMessage(info.SequenceNumber);
              // The message is saved before it is deleted. An empty path means the save failed,
              // and the message is then neither deleted nor processed, so it remains on the server
              // for the next run.
              string filePath = SaveEmailMessage(imsg);

              if (filePath.Length > 0)
                {
                try
                  {
                  // Deletion by UniqueId only marks the message. It is removed at Purge, so the
                  // sequence numbers used by this loop do not shift mid-run.
                  imapClient.DeleteMessage(info.UniqueId);
                  ProcessEmailFile(imsg, filePath, true );
                  }
                catch (Exception ex2)
                  {
                  // The server copy is already marked deleted, but the saved file may remain in
                  // the InMsg folder for HandleInMsgFolder to retry. The reader status records the
                  // failure.
                  CommonFunctions.LogException(emailReader.PartitionId, ex2, "Error processing message '{0}'.  Please see the file '{1}'", imsg.MessageId == null ? "None" : imsg.MessageId.Id, filePath);
                  ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, string.Format(messages.GetMessage("MailError"), emailReader.HostName, imsg.From));
                  }
                }
              }
            catch (ImapException exx)
              {
              // The listed target sites and messages come from reading past the last message and
              // end the loop silently. Any other IMAP error is logged and stored as the status. In
              // every case i is set to MaxFiles, which stops the loop.
              string targSite = exx.TargetSite.ToString();
              if ( !targSite.Contains( "Rebex.Net.ImapMessageInfo GetMessageInfoSync(Int32, Rebex.Net.ImapListFields)" ) &&
                  !targSite.Contains( "ProcessResponse(System.String, Rebex.Net.ImapResponse, Boolean)" ) &&
                  !exx.Message.Equals( "Message not found." ) &&
                  !exx.Message.Equals( "message-number is invalid" ) &&
                  !exx.Message.Equals( "The specified message set is invalid (NO)." ) &&
                  !exx.Message.ToLower().Equals( "no such message" ) &&
                  !exx.Message.ToLower().Equals( "the specified message is out of range." ) )
                {
                CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, exx, "IMap Read Error TargetSiteStr = '{0}'", targSite);
                ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, exx.Message);
                }
              i = MaxFiles;
              }
            catch (Exception ex2)
              {
              // A non-IMAP failure for one message is logged and reported, and the loop moves on
              // to the next sequence number.
              string rStatus = string.Format(messages.GetMessage("ProcessingError"), emailReader.HostName, emailReader.HostLoginName);
              CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex2, rStatus);
              ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, rStatus);
              }
            }
          }
        }
      catch (Exception ex)
        {
        CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex, "Imap Processing");
        }
      finally
        {
        // Purge expunges every message marked deleted during the loop, before the session is
        // closed.
        imapClient.Purge();
        imapClient.Disconnect();
        }

      }

    private void HandlePOP3(bool IsEmailLogging, string LogFileName)
      {
      // Same flow as HandleIMAP over POP3. The explicit-TLS port is 110, the log writer is cleared
      // when logging is off, and messages are deleted by sequence number. POP3 applies deletions
      // when the session ends, so sequence numbers stay stable throughout the loop. There is no
      // Purge step; Disconnect closes the session.
      Pop3 pop3Client = new Pop3();

      // Get the time out value - if not set use then set value.
      try
        {
        pop3Client.Timeout = EmailTimeout*60*1000;
        }
      catch
        {
        pop3Client.Timeout = 30*60*1000;
        }

      // IF WE ARE DOING LOGGING CREATE THE LOG FILE.
      if (IsEmailLogging)
        pop3Client.LogWriter = new FileLogWriter(LogFileName, Rebex.LogLevel.Debug);
      else
        pop3Client.LogWriter = null;

      SslMode SSL_TYPE;
      if (emailReader.UseSsl)
        {
        pop3Client.Settings.SslAllowedSuites = AllowedCipherSuites;
        // Port 110 uses explicit TLS, and any other port uses implicit TLS.
        SSL_TYPE = (emailReader.HostPort == 110 ? SslMode.Explicit : SslMode.Implicit);
        }
      else
        SSL_TYPE = SslMode.None;

      bool secondAttempt = false;
      // Connect to server
      bool isConnected = false;
      try
        {
        try {
          pop3Client.Connect( emailReader.HostName, emailReader.HostPort, SSL_TYPE );
          isConnected = true;
          } catch (Exception exc) {
          // The same single TLS ProtocolVersion fallback as in IMAP, with the mode inverted around
          // port 110. Other errors go to the catch with secondAttempt still false.
          if (exc.Message.Equals("Fatal error 'ProtocolVersion' has been encountered on the local connection end."))
                    {
            pop3Client.Disconnect();
            SSL_TYPE = (emailReader.HostPort != 110 ? SslMode.Explicit : SslMode.Implicit);
            } else {
            throw exc;
            }
          }
        if (!isConnected) {
          pop3Client.Connect( emailReader.HostName, emailReader.HostPort, SSL_TYPE );
          }
        secondAttempt = true;
        // Authenticate to server.
        pop3Client.Login( emailReader.HostLoginName, emailReader.HostLoginPassword );
        }
      catch (Exception ex)
        {
        string pop3Exception = string.Format("Pop3Exception: {0}", ex.Message);
        string rStatus;
        if (secondAttempt)
          rStatus = string.Format(messages.GetMessage("LoginFailed"), emailReader.HostName, pop3Exception);
        else
          rStatus = string.Format(messages.GetMessage("ConnectFailed"), emailReader.HostName, ex.Message);

        // Connect and login failures are stored as status and logged. Disconnect and return
        // follow, so no messages are read.
        ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, rStatus);

        // Connection Exception
        CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex, "Pop3Exception during connection" );
        pop3Client.Disconnect();
        return;
        }

      // We are authenticated so we can loop through getting messages
      try
        {
        // Check we are authenticated
        if (pop3Client.IsAuthenticated)
          {
          // Sequence numbers from 1 up to MaxFiles-1. A null info ends the loop.
          for (int i = 1; (i < MaxFiles); i++)
            {
            try
              {
              Pop3MessageInfo info = pop3Client.GetMessageInfo(i, Pop3ListFields.All);
              if (info == null)
                break;
              MailMessage pmsg = pop3Client.GetMailMessage(info.SequenceNumber);
              // As with IMAP, an empty path leaves the message undeleted on the server.
              string filePath = SaveEmailMessage(pmsg);

              if (filePath.Length > 0)
                {
                try
                  {
                  pop3Client.Delete(info.SequenceNumber);
                  ProcessEmailFile(pmsg, filePath, true );
                  }
                catch (Exception ex2)
                  {
                  CommonFunctions.LogException(emailReader.PartitionId, ex2, "Error processing message '{0}'.  Please see the file '{1}'", pmsg.MessageId == null ? "None" : pmsg.MessageId.Id, filePath);
                  ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, string.Format(messages.GetMessage("MailError"), emailReader.HostName, pmsg.From));
                  }
                }
              }
            catch (Pop3Exception exx)
              {
              // POP3 end-of-mailbox errors are recognised by lowercase substring matches, which
              // are looser than the exact IMAP comparisons. Every Pop3Exception ends the loop.
              string targSite = exx.TargetSite.ToString();
              string myMess = exx.Message.ToLower();
              if ( !targSite.Contains( "System.String ReadResponseLine(Boolean, Boolean, System.String ByRef)" ) &&
                  !myMess.Contains( "message number out of range." ) &&
                  !myMess.Contains( "no such message" ) &&
                  !myMess.Contains( "specified message set is invalid" ) &&
                  !myMess.Contains( "message-number is invalid" ) &&
                  !myMess.Contains( "invalid message" ) &&
                  !myMess.Contains( "the specified message is out of range." ) &&
                  !myMess.Contains( "out of range" ) )
                {
                CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, exx, "Read Error TargetSiteStr = '{0}'", targSite);
                ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, exx.Message);
                }
              i = MaxFiles;
              }
            catch (Exception ex2)
              {
              string rStatus = string.Format(messages.GetMessage("ProcessingError"), emailReader.HostName, emailReader.HostLoginName);
              CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex2, rStatus);
              ProcessEmailDataProvider.UpdateEmailReaderStatus(emailReader.Id, rStatus);
              }
            }
          }
        else
          {
          // The client reported no authenticated session, so the run only leaves this log line.
          Common.LogStr( "POP3 CLIENT NOT AUTHENTICATED" );
          }
        }
      catch (Exception ex)
        {
        CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex, "Pop3 Processing error");
        }
      finally
        {
        pop3Client.Disconnect();
        }

      }

    /// <summary>
    /// Remove any invalid file characters
    /// </summary>
    /// <param name="expression"></param>
    /// <returns></returns>
    private string CleanupFileName(string expression)
      {
      // Removes each character from the platform's invalid file-name list by folding over that
      // list. On Windows, "a<b>:c" becomes "abc".
      return Path.GetInvalidFileNameChars().Aggregate(expression,
        (current, c) => current.Replace(c.ToString(), string.Empty));
      }

    /// <summary>
    /// Saves the mail messages when retrieved.
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private string SaveEmailMessage(MailMessage msg)
      {
      // Saves the message as MIME under InMsgMailLogFileDirectory\readerId. The name is the
      // cleaned Message-ID, or a new GUID when there is none. If that save throws, one more try is
      // made under a GUID name. Any remaining failure is logged and returns an empty string, which
      // callers read as "do not delete or process".
      string filePath = "";
      try
        {
        string msgDir = Common.InMsgMailLogFileDirectory;

        msgDir += @"\" + emailReader.Id;

        if ( !Directory.Exists( msgDir ) )
          Directory.CreateDirectory( msgDir );

        if ( msg.MessageId != null )
          filePath = Path.Combine( msgDir, CleanupFileName( msg.MessageId.Id ) + ".eml" );
        else
          filePath = Path.Combine( msgDir, CleanupFileName( Guid.NewGuid().ToString() ) + ".eml" );

        try
          {
          msg.Save( filePath, MailFormat.Mime );
          }
        catch
          {
          filePath = Path.Combine( msgDir, CleanupFileName( Guid.NewGuid().ToString() ) + ".eml" );
          msg.Save( filePath, MailFormat.Mime );
          }
        }
      catch (Exception ex)
        {
        CommonFunctions.LogException(emailReader.PartitionId, ex, "Error Saving message '{0}'.", msg.MessageId == null ? "Unknown" : msg.MessageId.Id);
        filePath = string.Empty;
        }
        return filePath;
      }

    /// <summary>
    /// Load all the subjects to be ignored ex responses.
    /// </summary>
    private void LoadIgnoreSubjectList()
      {
      // Reads the partition's ignore-subject setting, lowercases it and splits it on "\n" only.
      // Stray "\r" and blank lines are dealt with by the Trim in CheckIgnoreSubjectList. An empty
      // setting leaves the list unchanged.
      DataRecord dt = IgnoreSubjectDataProvider.GetIgnoreSubject(emailReader.PartitionId);
      if (dt != null)
        {
        string str = dt.FindValue<string>("value", "").ToLower();
        if (!string.IsNullOrEmpty(str))
          ignoreSubjectList = new List<string>(str.Split(new string[] { "\n" }, StringSplitOptions.None));
        }
      }

    private bool CheckIgnoreSubjectList(string subject, out string MatchString)
      {
      // Entries are checked in order. An entry wrapped in | must equal the whole subject, ignoring
      // case; any other entry only needs to occur in the lowercased subject. Example: "out of
      // office" matches "Out of Office until Monday", and "|re:|" matches "RE:" but not "RE:
      // help". MatchString returns the trimmed entry with its pipes, and empty entries are
      // skipped.
      MatchString = "";
      if (ignoreSubjectList != null && subject != null)
        {
        var inStr = subject.ToLower();
        foreach (var str in ignoreSubjectList)
          {
          var inInStr = str.Trim();
          if (string.IsNullOrEmpty(inInStr))
            continue;
          if (inInStr.StartsWith("|") && inInStr.EndsWith("|"))
            {
            var eqStr = inInStr.Substring(1, inInStr.Length - 2);
            if (!string.Equals(inStr, eqStr, StringComparison.CurrentCultureIgnoreCase))
              continue;
            MatchString = inInStr;
            return true;
            }
          else if (inStr.Contains(inInStr))
            {
            MatchString = inInStr;
            return true;
            }
          }
        }
      return false;
      }

    private bool MailAddressCollectionContains(EmailReader emailRdr, MailAddressCollection coll)
      {
      // True when any address equals the reader's login or reply address, ignoring case. An empty
      // collection returns false.
      foreach (MailAddress addr in coll)
        {
        if (string.Compare(addr.Address, emailRdr.HostLoginName, true) == 0)
          return true;
        if (string.Compare(addr.Address, emailRdr.HostReply, true) == 0)
          return true;
        }
      return false;
      }


    private bool ProcessReceipt( Receipt receipt, string receiptId, out bool bRetry )
      {
      // Chooses the service desk in this order: the reader's DefaultServiceDeskName, then the desk
      // mapped to the reader id, then the partition default. It loads that desk and runs the
      // receipt procedures with the reader's ReceiptId and DupId. Unless the context cancels
      // creation, it creates the ticket and writes the ticket number and id back to the receipt.
      // Only that path returns true.
      bool bRes = false;
      bRetry = false;
      string defServDesk = emailReader.DefaultServiceDeskName;
      
      if (string.IsNullOrEmpty(defServDesk))
        {
        var dr = ProcessEmailDataProvider.GetDefaultServiceDesk(emailReader.Id);//load by the reader id (defaultemailreaderservdeskmap)
        if (dr != null)
          defServDesk = dr.FindValue<string>("REF", "");
        }

      if (string.IsNullOrEmpty(defServDesk))
        defServDesk = partitionDefaults.DefaultServiceDesk;  // use  defaultservicedesk as set in defaults. (i.e dfault)

      ReceiptContext rcptContext = new ReceiptContext( receipt );

      Incident incident = null;
      try
        {
        // The TicketRequest works on rcptContext, so procedures run by ExecuteProcedures can set
        // CancelTicketCreation before the check below.
        TicketRequest ticReq = new TicketRequest( rcptContext, this, defServDesk );
        ticReq.LoadServiceDesk( receipt.PartitionID );
        ticReq.ExecuteProcedures( this, emailReader.ReceiptId, emailReader.DupId );

        if (!rcptContext.CancelTicketCreation)
          {
          ticReq.CreateTicket( out incident, this );
          bRes = true;
          CommonFunctions.LogDebug(ServiceDeskLogs.EMAIL, emailReader.PartitionId, "Updating the ticRequest table with the new ticket '{0}'", incident.IncidentNumber);
          ProcessEmailDataProvider.UpdateSDReceipt( receiptId, incident.IncidentNumber, incident.id );
          }
        else
          {
          CommonFunctions.LogInfo( ServiceDeskLogs.EMAIL, emailReader.PartitionId, "CancelTicketCreation for '{0}'", rcptContext.Ref );
          }
        }
      catch (Exception ex)
        {
        string ticStr;
        // The text for the admin log depends on whether an incident with a number exists at the
        // time of the failure.
        if ( incident == null || string.IsNullOrEmpty( incident.IncidentNumber ) )
          ticStr = "no ticket created";
        else 
          ticStr = "ticket " +incident.IncidentNumber + " was not created";
        // A failure whose message contains "Timeout expired" is treated as retryable. bRetry keeps
        // the file in place, and the receipt is updated with id -1 and any known ticket number.
        // Other failures are only logged as exceptions.
        if ( ex.Message.Contains( "Timeout expired" ) )
          {
          bRetry = true;
          CommonFunctions.LogWarn( ServiceDeskLogs.EMAIL, emailReader.PartitionId, "Timeout processing email message: will retry '{0}' ({1}) : {2}.", receipt.REF, ticStr, ex.Message );
          ProcessEmailDataProvider.UpdateSDReceipt( receiptId, incident != null ? incident.IncidentNumber : null, -1 );
          }
        else
          {
          CommonFunctions.LogException(ServiceDeskLogs.EMAIL, emailReader.PartitionId, ex, "Error processing email message '{0}' ({1}) : {2}.", receipt.REF, ticStr, ex.Message);
          }
        string fullStr = string.Format( "Error processing email message '{0}' ({1})): {2}", receipt.REF, ticStr, ex.Message );
        // The admin log entry is cut to its first 2000 characters. It is written for timeouts and
        // for other errors alike.
        if ( fullStr.Length > 2000 )
          fullStr = fullStr.Substring( 0, 2000 );
        CommonDataProvider.AddAdminLogEntry( fullStr );
        }
      return bRes;
      }

    /// <summary>
    /// Builds the Receipt for one message. The incident reference is searched in the subject first
    /// and then in the body. HTML mail is sanitised when the reader has ParseHtml set and inline
    /// cid: images are rewritten; otherwise a text body is HTML-escaped. Attachments and linked
    /// resources are saved or loaded, and the addresses, raw MIME, headers, machine group and
    /// incident link are copied in. It needs emailReader and partitionDefaults to be set.
    /// </summary>
    private Receipt ProcessEml(MailMessage mail, string EmailFileName)
      {
      bool bMaxChars = false;
      List<Pridavex.Model.ServiceDesk.Attachment> attachments = null;
      string subject = string.IsNullOrEmpty(mail.Subject) ? "(No Subject)" : MimeHeader.DecodeMimeHeader(mail.Subject);

      string body = string.Empty;
      StringBuilder attachmentText = new StringBuilder();

      Incident incident = this.FindIncident(mail, subject);

      if (mail.HasBodyHtml && this.emailReader.ParseHtml)
        {
        if ( incident == null )
          incident = this.FindIncident( mail, mail.BodyHtml );

        // A clone, so adding the reply address does not change mail.To. The address is added only
        // when no existing entry matches it, ignoring case.
        MailAddressCollection ccAddresses = (MailAddressCollection) mail.To.Clone();
        if ( !string.IsNullOrEmpty( emailReader.HostReply ) )
          {
          MailAddress replyTo = new MailAddress( emailReader.HostReply, "" );
          bool bFound = false;
          foreach ( MailAddress addr in ccAddresses )
            {
            if ( string.Compare( addr.Address, replyTo.Address, true ) == 0 )
              {
              bFound = true;
              break;
              }
            }
          if ( !bFound )
            ccAddresses.Add( replyTo );
          }
        string EmailKey = "";
        // The email key comes from the incident's service desk. Without an incident or desk
        // definition, the sanitizer gets an empty key.
        if (incident != null && incident.ServiceDeskDefinition != null) //get the email key
          EmailKey = OrgServDeskDataProvider.GetEmailDisplayName(emailReader.PartitionId, incident.ServiceDeskDefinition.id);

        body = this.stripHtmlIntoText(mail, incident != null,
                                mail.From.Count>0 ? mail.From[0].DisplayName : "",
                                ccAddresses, EmailKey, out bMaxChars);

        if(bMaxChars)
          cleanBody(body);  

          // GET EMBEDDED RESOURCES ie images
        int ind = 0;
        int tempInd;
        int endInd;
        string vsaUrl = UtilData.GetVsaUrl();
        // Walks each <img ...> tag from position ind. The character after " src=" is taken as the
        // quote and skipped. A cid: value gives the key up to the next quote, and the whole tag is
        // removed. When a resource's ContentId matches the key, a tag pointing to its file name is
        // inserted instead. For example, <img width=1 src="cid:abc@x"> becomes <img
        // src="logo.png"/> when the resource with id abc@x is named logo.png.
        while ( ( tempInd = body.IndexOf( "<img", ind, StringComparison.InvariantCultureIgnoreCase ) ) >= 0 &&
            ( endInd = body.IndexOf( ">", tempInd ) ) >= 0 ) // load rest of image info
          {
          ind = tempInd;
          tempInd = body.IndexOf( " src=", ind, StringComparison.InvariantCultureIgnoreCase );
          if ( tempInd > 0 )
            {
            tempInd += 5;// pass " src="
            char cSpace = body[tempInd++];
            if ( body.Substring( tempInd, 4 ).Equals( "cid:", StringComparison.InvariantCultureIgnoreCase ) ) // load embedded image
              {
              int imgSrcEnd = body.IndexOf( cSpace, tempInd );
              string key = body.Substring( tempInd + 4, imgSrcEnd - ( tempInd + 4 ) );

              Common.LogStr( "EmbeddedAttachment key = '{0}'", key );
              body = body.Remove( ind, endInd - ind + 1 ); // logically remove embedded image tag
              Common.LogStr( "Removed        Img = '{0}'", body ); // removed so we can search for later
              endInd = ind;

              try
                {
                LinkedResource lRes = null;
                try
                  {
                  // First throws when nothing matches, and the empty catch turns that into null.
                  // The tag then stays removed with nothing inserted.
                  lRes = mail.Resources.First( ab => string.Compare( ab.ContentId.Id, key, true ) == 0 );
                  }
                catch {}
                if ( lRes != null )
                  {
                  Common.LogStr( "Located EmbeddedAttachment key = '{0}' FileName ='{1}'", key, lRes.FileName );
                  string updateStr = "";
                  updateStr = "<img src=\"" + System.Net.WebUtility.HtmlEncode( lRes.FileName ) + "\"/>";
                  body = body.Insert( ind, updateStr );

                  Common.LogStr( "Inserted updateStr = '{0}'", body );

                  // endInd is moved past the inserted tag, so the scan resumes after it and does
                  // not match the new <img again.
                  endInd += updateStr.Length;
                  }
                }
              catch ( Exception ex1 )
                {
                CommonFunctions.LogException( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, ex1, "{0} - Unable to locate Embedded Image for '{1}'", mail.MessageId.Id, key );
                }
              }
            else if ( body.Substring( tempInd, vsaUrl.Length ).Equals( vsaUrl, StringComparison.InvariantCultureIgnoreCase ) )// remove base64 embedded image
              {
              tempInd = body.IndexOf( " alt=\"cid:", ind );
              if ( tempInd > 0 )
                {
                int tempEnd = body.IndexOf( '"', tempInd + 10 );
                string altRef = body.Substring( tempInd + 10, tempEnd - ( tempInd + 10 ) ).ToLower();

                int i = 0;
                for ( i = 0; i < mail.Resources.Count; i++ )
                  {
                  if ( string.Compare( mail.Resources[i].ContentId.Id, altRef, true ) == 0 )
                    {
                    mail.Resources.RemoveAt( i );
                    break;
                    }
                  }
                }
              }
            }
          // Scanning continues after the handled tag, or after its replacement.
          ind = endInd;
          }

        Common.LogStr( "******************************" );
        Common.LogStr( "CLEANSED Mail HtmlBody = '{0}'", body );
        Common.LogStr( "******************************" );
        }

      else
        {
        // Text path. The plain-text body is used, or converted HTML when the message has only an
        // HTML part.
        body = mail.BodyText;
        if ( !mail.HasBodyText && mail.HasBodyHtml )
          body = CommonFunctions.HtmlToPlainText( mail.BodyHtml );

        body = mail.BodyText;
        if ( !mail.HasBodyText && mail.HasBodyHtml )
          body = CommonFunctions.HtmlToPlainText( mail.BodyHtml );
        // The body is searched for a ticket reference only when the subject held none.
        if ( incident == null )
          incident = this.FindIncident( mail, body );

        if ( incident != null )
          {
          Common.LogStr( "Found a reference to ticket {0}", incident.IncidentNumber );
          // For a reply to a known ticket, the quoted earlier conversation is cut off.
          body = StripNonHtmlBody( mail, incident, body );
          Common.LogStr( "Found a reference to ticket {0} Kbody {1}", incident.IncidentNumber, body );
          }

        if ( string.IsNullOrEmpty( body ) )
          body = "";
        // & is escaped first so the entities produced by the next replacements are not escaped
        // twice. cleanBody then turns line breaks into <br/>. Doing it the other way round would
        // escape those tags.
        body = body.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" );
        body = cleanBody( body );
        }

      /* ************ LOAD ATTACHMENTS  ********************* */
      foreach (Rebex.Mail.Attachment attach in mail.Attachments)
        {
        // Each attachment gets a stored name of a GUID, an underscore and the cleaned file name.
        // Characters in \:*?"<>|/+& become _, an apostrophe becomes a backtick, and anything
        // outside space to tilde becomes ~. For example "Q&A résumé's.pdf" ends as "..._Q_A
        // r~sum~`s.pdf". An exception skips that attachment silently, because it is added to the
        // list only at the end.
        var attachment = new Pridavex.Model.ServiceDesk.Attachment();
        if ( attachments == null )
          attachments = new List<Pridavex.Model.ServiceDesk.Attachment>();
        try
          {
          attachment.Name = attach.DisplayName; 
          attachment.DisplayName = attachment.Name;
          #region save attachment
          string newFile = CleanupFileName( Guid.NewGuid().ToString() + "_" + attach.FileName );
          char[] fixUp = newFile.ToCharArray();
           
          for (int i = 0; i < fixUp.Length; ++i)
            {
            if ("\\:*?\"<>|/+&".IndexOf(fixUp[i]) >= 0)
              fixUp[i] = '_';
            else if (fixUp[i] == '&')
              fixUp[i] = '+';
            else if (fixUp[i] == '\'')
              fixUp[i] = '`';
            else if (fixUp[i] < ' ' || fixUp[i] > '~')
              fixUp[i] = '~';
            }
          newFile = new string(fixUp);
          attachment.FileName = newFile;
          // With a known incident, the file is saved in that incident's directory and DocumentType
          // carries the media type plus a fixed marker. Without one, the directory is built from
          // the fixed arguments and DocumentType also carries the full saved path.
          if (incident != null)
            {
            IncidentDirectory incdir = new IncidentDirectory(incident.IncidentNumber, null,
              emailReader.PartitionId, UserID.ToString());
            newFile = Path.Combine(incdir.FullName, newFile);
            attach.Save(newFile);

            // similar to File attachments from TICKETS
            attachment.DocumentType = string.Format("{0}~~F!O#U$N%D", attach.MediaType);
            }
          else
            {
            IncidentDirectory incdir = new IncidentDirectory("", "18999999",
              emailReader.PartitionId, UserID.ToString());
            newFile = Path.Combine(incdir.FullName, newFile);
            attachment.DocumentType = string.Format("{0}~~At~t!ACH~!@#={1}", attach.MediaType, newFile);
            attach.Save(newFile);
            }
          // Images are shown inline by name. Other files get a link, and "&&&" is appended to both
          // Name and the href.
          if (attach.MediaType.StartsWith("image"))
            {
            attachmentText.Append("<br/>Attached Image:<br/><img src=\"");
            attachmentText.Append(System.Net.WebUtility.HtmlEncode(attachment.Name));
            attachmentText.Append("\"/>");
            }
          else
            {
            attachmentText.Append("<br/>Attachment: <a target='blank' href=\"");
            attachmentText.Append(System.Net.WebUtility.HtmlEncode(attachment.Name));
            attachment.Name = attachment.Name + "&&&";
            attachmentText.Append("&&&");
            attachmentText.Append("\">");
            attachmentText.Append(System.Net.WebUtility.HtmlEncode(attachment.DisplayName));
            attachmentText.Append("</a>");
            }
          attachments.Add(attachment);
          #endregion save attachment
          }
        catch (Exception)
          {
          }
        }
      Common.LogStr("AttachmentText = '{0}'", attachmentText.ToString());
      /************** LOAD LINKED RESOURCES *******************************/
      if (mail.Resources.Count > 0)
        {
        // Adds the resources still present after the HTML pass, with their content bytes read from
        // the stream and apostrophes removed from the file name. Non-image resources get a link in
        // the body text. Images get none, because the body already references them.
        foreach (LinkedResource resource in mail.Resources)
          {
          var attachment = new Pridavex.Model.ServiceDesk.Attachment();
          if ( attachments == null )
            attachments = new List<Pridavex.Model.ServiceDesk.Attachment>();
          try
            {
            string filename = resource.FileName.Replace("'", "");
            attachment.Name = filename;
            attachment.FileName = filename;
            attachment.DocumentType = resource.MediaType;
            attachment.Content = Common.StreamToByteArray(resource.GetContentStream());
            if (!resource.MediaType.StartsWith("image"))
              {
              attachmentText.Append("<br/>Attachment: <a target='blank' href=\"");
              attachmentText.Append(System.Net.WebUtility.HtmlEncode(attachment.Name));
              attachmentText.Append("\">");
              attachmentText.Append(System.Net.WebUtility.HtmlEncode(filename));
              attachmentText.Append("</a>");
              }
            attachments.Add(attachment);
            }
          catch (Exception)
            {
            }
          }
        }

      Receipt receipt = new Receipt();
      // REF is empty when the message has no Message-ID. The address fields hold comma-joined
      // addresses without display names.
      if (mail.MessageId == null)
        receipt.REF = "";
      else
        receipt.REF = mail.MessageId.ToString();
      receipt.bExceededMaxChars = bMaxChars; 
      receipt.SubmitterEmailAddr = MailAddressCollectionToString(mail.From);
      receipt.TargetEmailAddr = MailAddressCollectionToString(mail.To);
      receipt.CCEmailAddr = MailAddressCollectionToString(mail.CC);
      receipt.ReplyToAddr = MailAddressCollectionToString(mail.ReplyTo);

      MemoryStream ms = new MemoryStream();
      // The receipt keeps a full MIME copy of the message.
      mail.Save( ms, MailFormat.Mime );
      receipt.RawEml = ms.ReadToString( );

      receipt.EmailHeaders = "";
      // Only header values are kept, one per line, without header names. A header that is
      // unparsable, or that throws when its Value is read, is logged and left out.
      foreach (MimeHeader header in mail.Headers)
        {
        if (!header.Unparsable)
          {
          try
            {
            receipt.EmailHeaders += header.Value + Environment.NewLine;
            }
          catch
            {
            CommonFunctions.LogWarn(Partition, "Cannot Process Email Header. MessageId{0}, submitterEmail:{1}",
                                    receipt.REF, receipt.SubmitterEmailAddr);
            }
          }
        else
          {
          CommonFunctions.LogWarn(Partition, "Cannot Process Email Header. MessageId{0}, submitterEmail:{1}",
                                    receipt.REF, receipt.SubmitterEmailAddr);
          }
        }
      receipt.EmailPriority = mail.Priority.ToString();
      
      if (mail.From.Count>0)
        receipt.SubmitterName = MimeHeader.DecodeMimeHeader(mail.From[0].DisplayName);
      receipt.SDSubj = CommonFunctions.RemoveInvalidXMLChars(subject);
      // Attachment links go after the body. Characters invalid in XML are removed from the subject
      // and from the trimmed body.
      if (attachmentText.Length > 0)
        body += attachmentText.ToString();
      receipt.SDBody = CommonFunctions.RemoveInvalidXMLChars(body.Trim());

      receipt.HiddenFlag = false;
      receipt.FirstFlag = false;
      receipt.SDSourceType = @"Email";
      receipt.ReceiptTempFlag = true;
      receipt.SDTimeStamp = DateTime.Now;
      receipt.ForceNewIncidentFlag = false;
      // ProcessEmailFile later switches the plugin's partition to this value before storing the
      // receipt.
      receipt.PartitionID = partitionDefaults.PartitionID;

      string machineGroup = string.Empty;
      // The subject is searched first, and the body only when the subject gives no group.
      machineGroup = FindMachineGroup(mail, subject);
      if (string.IsNullOrWhiteSpace(machineGroup))
          machineGroup = FindMachineGroup(mail, body);
      if (!string.IsNullOrWhiteSpace(machineGroup))
        receipt.AssocMachineGroupId = machineGroup;
      // The ticket number, id and incident object are copied only when a referenced ticket was
      // found.
      if (incident != null)
        {
        CommonFunctions.LogDebug(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Adding Incident to receipt for {0}", incident.IncidentNumber);
        receipt.SDIncidentRef = incident.IncidentNumber;
        receipt.SDIncidentFK = incident.id;
        receipt.SDIncidentFKSpecified = incident.idSpecified;
        receipt.Incident = incident;
        }
      else
        CommonFunctions.LogDebug(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, @"*** Receipt not setting Incident due to NULL value");
      if (attachments != null)
        receipt.Attachments = attachments.ToArray();
      return receipt;
      }

    private string FindMachineGroup(MailMessage msg, string strSearch)
      {
        // Reads the first "~machinegroup = value" in strSearch, ignoring case. The offset 13 is
        // the length of the tag. A value opened by ' " ’ or ” runs to the next identical
        // character. One opened by a numeric entity such as &#8221; runs to the next copy of that
        // entity. Any other value runs to the next whitespace. Example: `~MachineGroup=lab1 rest`
        // gives "lab1". Malformed tags are logged and give an empty string, and so does any
        // exception.
        string machineGroup = string.Empty;

        try
        {
          int ind = strSearch.IndexOf("~machinegroup", StringComparison.InvariantCultureIgnoreCase);
          if (ind >= 0)
          {
            CommonFunctions.LogDebug(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindMachineGroup located machinegroup at position={0}", ind);
            ind += 13;
            while (ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
              ++ind;

            if (ind < strSearch.Length && strSearch[ind] == '=')
            {
              while (++ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
                ;
              if (ind < strSearch.Length)
              {
                char ch = strSearch[ind];
                int endind;
                if (ch == '\'' || ch == '"' || ch == '\x2019' || ch == '\x201d') // find end of string with quote (ticket ID probably)
                {
                  endind = strSearch.IndexOf(ch, ind+1); 
                  if (endind < 0)
                    CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~machinegroup tag in received email from {0}: Missing ending quote", msg.From);
                  else
                    machineGroup = strSearch.Substring(ind+1, endind-ind-1);
                }
                else if (ch == '&' && (ind < strSearch.Length+4) && (strSearch[ind+1] == '#'))  // handle &#333 case (Outlook bug?)
                {
                  endind = ind + 2;                
                  // Digits are scanned after "&#". A non-digit before the ';' leaves endind off
                  // the ';', so no value is taken.
                  while (strSearch[endind] != ';' && Char.IsDigit(strSearch[endind]))
                    ++endind;
                  if (strSearch[endind] == ';')  //  found end of an &#digit string
                  {
                    ++endind; // move past the ;
                    var quote = strSearch.Substring(ind, endind - ind);
                    ind = endind;
                    endind = strSearch.IndexOf(quote, ind); // find the closing quote
                    if (endind < 0)
                      CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~machinegroup tag in received email from {0}: Missing ending quote", msg.From);
                    else
                      machineGroup = strSearch.Substring(ind, endind-ind);
                  }
                }
                else
                {
                  var bldr = new StringBuilder();
                  while (ind < strSearch.Length && !Char.IsWhiteSpace(strSearch[ind]))
                    bldr.Append(strSearch[ind++]);
                  machineGroup = bldr.ToString();
                }
              }
              else
                CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~machinegroup tag in received email from {0}: missing machine group name", msg.From);
            }
            else
              CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~machinegroup tag in received email from {0}: missing = after ~machinegroup", msg.From);
          }
        }
        catch (Exception ex)
        {
          CommonFunctions.LogException(partitionDefaults.PartitionID, ex, "An error has occurred while trying to parse the string to look for ~machinegroup in the text.");
        }

        return machineGroup;
      }

    private static string cleanBody(string kBody)
      {
      // Removes empty HTML comments and trims. CRLF is then replaced before the lone CR and LF, so
      // each Windows line break becomes a single <br/>. For example "a\r\nb\nc" becomes
      // "a<br/>b<br/>c".
      Regex test;
      test = new Regex("<!---->", RegexOptions.IgnoreCase);
      kBody = test.Replace(kBody, "");
      kBody = kBody.Trim();

      test = new Regex("\r\n", RegexOptions.IgnoreCase);
      kBody = test.Replace(kBody, "<br/>");
      test = new Regex("\r", RegexOptions.IgnoreCase);
      kBody = test.Replace(kBody,"<br/>");
      test = new Regex("\n", RegexOptions.IgnoreCase);
      kBody = test.Replace(kBody, "<br/>");

      return kBody;
      }

    private Incident FindIncident(MailMessage msg, string strSearch, PartitionDefaults defaults)
      {
      // Looking for ticket number
      Incident incident = null;
      // Works like the two-argument overload, but takes the partition from the defaults passed in.
      // The In-Reply-To ids are tried first, and the first one that maps to an incident id wins.
      // Otherwise a "~ticid = value" tag is parsed from strSearch. The incident is looked up with
      // the transaction header temporarily set to that partition.
      string incidentId = null;
      CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident Starting" );
      foreach ( MessageId refreplyTo in msg.InReplyTo )
        {
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident Searching for RefReplyTo='{0}'", refreplyTo.Id );
        incidentId = Common.GetIncidentIdFromReplyTo(defaults.PartitionID, refreplyTo.Id);
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident Starting IncidentId='{0}' refReplyTo='{1}'", incidentId, refreplyTo.Id );
        if ( !string.IsNullOrEmpty( incidentId ) )
          break;
        }
      if (string.IsNullOrEmpty(incidentId) && !String.IsNullOrEmpty(strSearch))
        {
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident Searching '{0}'", strSearch );
        int ind = strSearch.IndexOf("~ticid", StringComparison.InvariantCultureIgnoreCase);
        if (ind >= 0)
          {
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident located ticid at position={0}", ind );
          // Skips the 6 characters of "~ticid", then any whitespace before the required '='.
          ind += 6;
          while (ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
            ++ind;

          if (ind < strSearch.Length && strSearch[ind] == '=')
            {
            while (++ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
              ;
            if (ind < strSearch.Length)
              {
              char ch = strSearch[ind];
              int endind;
              if (ch == '\'' || ch == '"' || ch == '\x2019' || ch == '\x201d') // find end of string with quote (ticket ID probably)
                {
                endind = strSearch.IndexOf(ch, ind+1); 
                if (endind < 0)
                  CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, defaults.PartitionID, "Malformed ~ticid tag in received email from {0}: Missing ending quote", msg.From);
                else
                  incidentId = strSearch.Substring(ind+1, endind-ind-1);
                }
              else if (ch == '&' && (ind < strSearch.Length+4) && (strSearch[ind + 1] == '#'))  // handle &#333 case (Outlook bug?)
                {
                endind = ind + 2;
                while (strSearch[endind] != ';' && Char.IsDigit(strSearch[endind]))
                  ++endind;
                if (strSearch[endind] == ';')  //  found end of an &#digit string
                  {
                  ++endind; // move past the ;
                  var quote = strSearch.Substring(ind, endind - ind);
                  ind = endind;
                  endind = strSearch.IndexOf(quote, ind); // find the closing quote
                  if (endind < 0)
                    CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, defaults.PartitionID, "Malformed ~ticid tag in received email from {0}: Missing ending quote", msg.From);
                  else
                    incidentId = strSearch.Substring(ind, endind-ind);
                  }
                }
              else
                {
                var bldr = new StringBuilder();
                while (ind < strSearch.Length && !Char.IsWhiteSpace(strSearch[ind]))
                  bldr.Append(strSearch[ind++]);
                incidentId = bldr.ToString();
                }
              }
            else
              CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, defaults.PartitionID, "Malformed ~ticid tag in received email from {0}: missing ticket ID", msg.From);
            }
          else
            CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, defaults.PartitionID, "Malformed ~ticid tag in received email from {0}: missing = after ~ticid", msg.From);
          }
        else
          {
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident did not locate ~ticid" );
          }
        }
      if (!string.IsNullOrEmpty(incidentId))
        {
        // The header partition is swapped only for the lookup and restored right after it. The
        // lookup is not wrapped in a try here, so if it throws, the restore does not run.
        var oldPartId = hermes.HermesHeader.PartitionId;
        hermes.HermesHeader.PartitionId = defaults.PartitionID.ToString();
        var lis = new Pridavex.ServiceDesk.rGetIncident( this);
        incident = lis.GetIncident( incidentId, true );
        hermes.HermesHeader.PartitionId = oldPartId;
        if ( incident != null )
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "Email refers to incident '{0}' which was located.", incidentId );
        else
          CommonFunctions.LogWarn( ServiceDeskLogs.EMAIL, defaults.PartitionID, "Email refers to incident '{0}' but no such ticket can be located.", incidentId );
        }
      CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, defaults.PartitionID, "FindIncident Returning incidentId='{0}'", !string.IsNullOrEmpty( incidentId ) ? incidentId : "NULL" );

      return incident;
      }

    /// <summary>
    /// Search for incident.
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="strSearch"></param>
    /// <returns></returns>
    private Incident FindIncident(MailMessage msg, string strSearch)
    {
      // Looking for ticket number
      Incident incident = null;
      // Each In-Reply-To message id is mapped through GetIncidentIdFromReplyTo, so a reply to a
      // ticket mail is matched without any tag in the text.
      string incidentId = null; 
      CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident Starting" );
      foreach ( MessageId refreplyTo in msg.InReplyTo )
        {
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident Searching for RefReplyTo='{0}'", refreplyTo.Id );
        incidentId = Common.GetIncidentIdFromReplyTo(partitionDefaults.PartitionID, refreplyTo.Id);
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident Starting IncidentId='{0}' refReplyTo='{1}'", incidentId, refreplyTo.Id );
        if ( !string.IsNullOrEmpty( incidentId ) )
        break;
        }
      // Tag parsing runs only when no reply id matched and there is text to search. Only the first
      // "~ticid" occurrence is examined.
      if (string.IsNullOrEmpty(incidentId) && !String.IsNullOrEmpty(strSearch))
        {
        CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident Searching '{0}'", strSearch );
        int ind = strSearch.IndexOf("~ticid", StringComparison.InvariantCultureIgnoreCase);
        if (ind >= 0)
          {
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident located ticid at position={0}", ind );
          ind += 6;
          while (ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
            ++ind;

          if (ind < strSearch.Length && strSearch[ind] == '=')
            {
            while (++ind < strSearch.Length && Char.IsWhiteSpace(strSearch[ind]))
              ;
            if (ind < strSearch.Length)
              {
              char ch = strSearch[ind];
              int endind;
              // A quoted value runs to the next identical quote character. For example `~ticid =
              // 'T12'` gives "T12". Straight and right typographic quotes are both accepted.
              if (ch == '\'' || ch == '"' || ch == '\x2019' || ch == '\x201d') // find end of string with quote (ticket ID probably)
                {
                endind = strSearch.IndexOf(ch, ind+1); 
                if (endind < 0)
                  CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~ticid tag in received email from {0}: Missing ending quote", msg.From);
                else
                  incidentId = strSearch.Substring(ind+1, endind-ind-1);
                }
              else if (ch == '&' && (ind < strSearch.Length+4) && (strSearch[ind + 1] == '#'))  // handle &#333 case (Outlook bug?)
                {
                // A numeric entity such as &#8217; serves as both the opening and closing
                // delimiter. For example `~ticid=&#8217;T12&#8217;` gives "T12".
                endind = ind + 2;
                while (strSearch[endind] != ';' && Char.IsDigit(strSearch[endind]))
                  ++endind;
                if (strSearch[endind] == ';')  //  found end of an &#digit string
                  {
                  ++endind; // move past the ;
                  var quote = strSearch.Substring(ind, endind - ind);
                  ind = endind;
                  endind = strSearch.IndexOf(quote, ind); // find the closing quote
                  if (endind < 0)
                    CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~ticid tag in received email from {0}: Missing ending quote", msg.From);
                  else
                    incidentId = strSearch.Substring(ind, endind-ind);
                  }
                }
              else
                {
                // An unquoted value runs up to the next whitespace or the end of the text.
                var bldr = new StringBuilder();
                while (ind < strSearch.Length && !Char.IsWhiteSpace(strSearch[ind]))
                  bldr.Append(strSearch[ind++]);
                incidentId = bldr.ToString();
                }
              }
            else
              CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~ticid tag in received email from {0}: missing ticket ID", msg.From);
            }
          else
            CommonFunctions.LogWarn(ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Malformed ~ticid tag in received email from {0}: missing = after ~ticid", msg.From);
          }
        else
          {
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident did not locate ~ticid" );
          }
        }
      // A found id that matches no ticket is logged as a warning and leaves the result null.
      if (!string.IsNullOrEmpty(incidentId))
        {
        var oldPartId = hermes.HermesHeader.PartitionId;
        hermes.HermesHeader.PartitionId = partitionDefaults.PartitionID.ToString();
        var lis = new Pridavex.ServiceDesk.rGetIncident( this );
        incident = lis.GetIncident( incidentId, true );
        hermes.HermesHeader.PartitionId = oldPartId;
        if ( incident != null )
          CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Email refers to incident '{0}' which was located.", incidentId );
        else
          CommonFunctions.LogWarn( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "Email refers to incident '{0}' but no such ticket can be located.", incidentId );
        }
      CommonFunctions.LogDebug( ServiceDeskLogs.EMAIL, partitionDefaults.PartitionID, "FindIncident Returning incidentId='{0}'", !string.IsNullOrEmpty( incidentId ) ? incidentId : "NULL" );

      return incident;
      }
      
    private string MailAddressCollectionToString(MailAddressCollection coll)
      {
      string val = string.Empty;
      foreach (MailAddress addr in coll)
        {
        if (val.Length > 0)
          {
          val += "," + addr.Address;
          }
        else
          {
          val = addr.Address;
          }
        }
      return val;
      }

    private string stripHtmlIntoText(MailMessage mail, bool bFoundIncident, string fromName, MailAddressCollection toAddresses, string EmailKey, out bool bMaxChars)
      {
      // When a ticket was found, the localised ReplyNote with the sender's name is prepended. The
      // HTML is then sanitised. If the sanitised HTML is longer than the partition's editor limit,
      // bMaxChars is set and only the plain inner text is kept, passed through cleanBody and cut
      // to the limit. For example, with a limit of 1000, HTML of 1500 characters and text of 1200
      // characters, 1000 characters are kept. A null document returns an empty string, without the
      // note.
      bMaxChars = false;
      var body = new StringBuilder();
      if (bFoundIncident) // THIS IS DEFINATELY A REPLY
        {
        body.Append(string.Format(messages.GetMessage("ReplyNote"), fromName));
        }
      // REMOVE UNWANTED TAGS AND ALTER ATTRIBUTES ETC
      var sanitizer = new HtmlSanitizer(bFoundIncident, this.partitionDefaults.PartitionID, EmailKey);
      HtmlAgilityPack.HtmlDocument htmldoc = sanitizer.Sanitize( mail );

      if ( htmldoc != null && htmldoc.DocumentNode != null )
        {
          decimal maxLengthLegacy = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed( partitionDefaults.PartitionID );
          if (htmldoc.DocumentNode.InnerHtml.Length > maxLengthLegacy)
          {
            bMaxChars = true;
            var htmlCont = htmldoc.DocumentNode.InnerText;
            htmlCont = cleanBody(htmlCont);
            if (htmlCont.Length > maxLengthLegacy)
              return body.ToString() + htmlCont.Substring( 0, (int) maxLengthLegacy );
            return body.ToString() + htmlCont;
            }
          else
          {
            // Negative text indents are made positive (text-indent:-.25in becomes
            // text-indent:.25in), and list conditional markers are dropped.
            string bodyStr = htmldoc.DocumentNode.InnerHtml.Replace( "text-indent:-", "text-indent:" );
            bodyStr = bodyStr.Replace( "<![if !supportLists]>", "" );
            bodyStr = bodyStr.Replace( "<![endif]>", "" );
            return body.ToString() + bodyStr;
            }
          }
        else
        return string.Empty;
      }

    private string StripNonHtmlBody( MailMessage msg, Incident incident, string body )
      {
      // Runs only when the desk's email display name appears in the body after position 0. If a
      // forwarded-message marker occurs before it, the body is cut there. Otherwise it is cut at
      // the last "-----Original Message". Otherwise it is cut before the first line starting with
      // '>', but only when the next line is empty or also quoted. Each cut also drops the one
      // character just before the marker. An error is logged, and the body as it stands is
      // returned.
      try
        {
        string strMatch = OrgServDeskDataProvider.GetEmailDisplayName(partitionDefaults.PartitionID, incident.ServiceDeskDefinition.id);

        int idx = body.IndexOf(strMatch);
        int rIdx = body.LastIndexOf("-----Original Message", StringComparison.InvariantCultureIgnoreCase);
        int fwdIdx = body.LastIndexOf( "---------- Forwarded message", StringComparison.InvariantCultureIgnoreCase );

        if ( idx > 0 )
          {
          if ( fwdIdx > 0 && fwdIdx < idx ) // we can disregard the rest of the text from the forwarded ticket message
            {
            body = body.Substring( 0, fwdIdx - 1 );
            }
          else if ( rIdx > 0 )  // found reply comments
            {
            body = body.Substring( 0, rIdx - 1 );
            }
          else
            {
            //Since the email client replies with from incident ticket email....strip out the message.
            string[] lines = body.Split( '\n' );
            // A body without '\n' is split again on '\r', for mail that uses CR-only line endings.
            if ( lines.Length == 1 ) //try again with a different EMail
              lines = body.Split( '\r' );

            int x;
            for ( x = 0; x < lines.Length; x++ )
              {
              if ( lines[x].Length > 0 && lines[x][0] == '>' )
                break;
              }
            // When no quoted line exists, or it is the last line, the body is left unchanged.
            if ( x + 1 < lines.Length )
              {
              if ( lines[x + 1].Length == 0 || lines[x + 1][0] == '>' )  // double quoting. could be lots of emails
                body = string.Join( "\n", lines, 0, x );
              }
            }
          }
        }
      catch ( Exception ex )
        {
        CommonFunctions.LogException(partitionDefaults.PartitionID, ex, "Error Striping Non HTML");
        }
      return body;
      }
    }
  }
