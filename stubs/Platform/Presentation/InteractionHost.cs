// Stand-in for the platform's interaction dispatcher (Pridavex.AppFoundation.Presentation): what the web UI's
// request for a screen, dialog or windowless controller does on the server. For an InteractionRequest it
// creates the page named by the request's controller (a class name, found among the loaded assemblies),
// gives it the signed-in header, the request, its marked and interactive objects and its root data record,
// then
//   XmlFile_Loading, reads the screen definition the page names (else the request's xmlFile) from the XML
//   folder (Util.GetPathXML) into MetaObjects and Controls (the fields of meta-objects the request carries
//   back replace those of the same name); for a dialog Dialog_Init (its mode is known to XmlFile_Loaded);
//   XmlFile_Loaded; on opening (KS_CMD_INIT_SCREEN, or a request that asks for nothing else and does not
//   cancel), fills the constrained fields that a [ConstrainedStringDataHandler] of event FIND answers; for a
//   dialog Dialog_Start when the request opens it, Dialog_Canceled when it cancels it (CANCEL);
//   for a controller event: unless it is a value change, the start or completion of a sub-dialog or a dialog
//   event, checks the dialog's record against its root meta-object (required fields, lengths; a failure is a
//   validation error and the handler does not run), then runs the [InteractionControllerHandler] of that event
//   name and command type;
//   for a data request: the [DataRequestHandler] of that meta-object and request type; for a value-list
//   request: the [ConstrainedStringDataHandler] of that meta-object and field, else
//   OnUnhandledConstrainedStringDataRequest; for an export: the [DataExportRequestHandler];
//   for a dialog: Dialog_Return;
// and answers with an InteractionResponse: the page's response, its errors, the validation errors, the data
// objects and values, the dialog's root data object, the interactive and marked objects it carries on, the
// meta-objects and view controls when the page was opened, the request carried them or the page changed them,
// and, for SetInteractionResponseAsChained, the chained target, which is followed (opened with this page's
// interactive and marked objects) when it is a page in the build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Presentation
{
    public static partial class InteractionHost
    {
        private const int MaxChainDepth = 5;

        /// <summary>Commands that leave the dialog's record unchecked: its opening, a value change, a sub-dialog's start and completion.</summary>
        private static readonly KS_REQUEST_ACTION_CMD_TYPES[] Unchecked =
        {
            KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN, KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED,
            KS_REQUEST_ACTION_CMD_TYPES.REQUEST_START, KS_REQUEST_ACTION_CMD_TYPES.REQUEST_COMPLETED,
            KS_REQUEST_ACTION_CMD_TYPES.CMD_DIALOG_EVENT,
        };

        /// <summary>Runs the request under the signed-in user's header of the settings.</summary>
        public static InteractionResponse Run(InteractionRequest request)
        {
            return Run(request, hermesHeader.FromSettings(), 0);
        }

        private static InteractionResponse Run(InteractionRequest request, hermesHeader header, int depth)
        {
            var answer = new InteractionResponse { controller = request.controller };
            string problem;
            Type type = FindPage(request.controller, out problem);
            if (type == null)
            {
                Type plugin = FindPlugin(request.controller);
                return plugin == null ? Failed(answer, problem, "InteractionHost") : RunPlugin(plugin, request, header, depth);
            }

            InteractionPage page;
            try
            {
                page = (InteractionPage)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex)
            {
                return Failed(answer, ex.InnerException.Message, type.FullName);
            }
            page.hermes.HermesHeader = header;
            // A context screen is always shown through a view; a request that brings none has none chosen.
            if (page is ContextPage && request.ViewRequest == null)
                request.ViewRequest = new ViewRequest();
            page.InteractionRequest = request;
            page.MarkedObjects = request.MarkedObjects ?? new MarkedObjectCollection();
            page.InteractiveObjects = request.InteractiveObjects ?? new InteractiveObjects();
            if (request.RootDataRecord != null)
                page.RootDataObject.DataRecord[0] = request.RootDataRecord;

            var dialog = page as DialogPage;
            // A request opens the page when it says so, or when it asks for nothing else and does not cancel (how a
            // dialog opened from a controller arrives, whatever its command type).
            bool opening = request.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN
                || (string.IsNullOrEmpty(request.eventName) && request.DataRequest == null && request.ConstrainedStringDataRequest == null
                    && request.DataExportRequest == null && request.commandType != KS_REQUEST_ACTION_CMD_TYPES.CANCEL);
            string loaded = null;
            try
            {
                page.CallXmlFileLoading();
                if (!LoadDefinition(page, request, answer))
                    return answer;
                if (dialog != null)
                    dialog.CallDialogInit();
                page.CallXmlFileLoaded();
                loaded = Definition(page);
                if (opening && request.MetaObjects.Count == 0)
                    FillFoundValues(page);
                if (dialog != null && opening)
                    dialog.CallDialogStart();
                if (dialog != null && request.commandType == KS_REQUEST_ACTION_CMD_TYPES.CANCEL)
                    dialog.CallDialogCanceled();
                if (!string.IsNullOrEmpty(request.eventName))
                    RunControllerEvent(page, request, answer);
                if (request.DataRequest != null)
                    RunDataRequest(page, request, answer);
                if (request.ConstrainedStringDataRequest != null)
                    RunConstrainedStringDataRequest(page, request.ConstrainedStringDataRequest, answer);
                if (request.DataExportRequest != null)
                    RunDataExportRequest(page, request.DataExportRequest, answer);
                if (dialog != null)
                    dialog.CallDialogReturn();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                answer.SystemErrors.Add(new SystemError { message = inner.Message, location = type.FullName });
                Pridavex.AppFoundation.Common.SysLog.IfDebugThenLog(BusLog.Hermes, 0, type.FullName + " failed: " + inner);
            }

            response message = page.MTTransaction.Response;
            if (message != null && message.errors != null && message.errors.SysError != null)
                answer.SystemErrors.Add(new SystemError { message = message.errors.SysError.Message, location = message.errors.SysError.Location });
            if (answer.SystemErrors.Count > 0 && page.Response.code == KS_RESPONSE_CODES.OK)
                page.Response.code = KS_RESPONSE_CODES.ERROR;
            answer.Response = page.Response;
            if (dialog != null && !(dialog is WindowlessControllerDialog))
                answer.RootDataObject = page.RootDataObject;
            answer.InteractiveObjects = page.InteractiveObjects;
            answer.MarkedObjects = page.MarkedObjects;
            if (opening || request.MetaObjects.Count > 0 || (loaded != null && loaded != Definition(page)))
            {
                answer.MetaObjects = page.MetaObjects.ToList();
                answer.Controls = page.Controls;
            }
            if (page.ChainedTarget != null)
                answer.Chained = Follow(page, header, depth);
            return answer;
        }

        /// <summary>The page's meta-objects and view controls as text, to tell whether a handler changed them.</summary>
        private static string Definition(InteractionPage page)
        {
            return new InteractionResponse { MetaObjects = page.MetaObjects.ToList(), Controls = page.Controls }.ToXml();
        }

        private static InteractionResponse Failed(InteractionResponse answer, string message, string location)
        {
            answer.SystemErrors.Add(new SystemError { message = message, location = location });
            answer.Response = new Response { code = KS_RESPONSE_CODES.ERROR };
            return answer;
        }

        /// <summary>The page class of that name (or full name) among the loaded assemblies.</summary>
        public static Type FindPage(string controller, out string problem)
        {
            problem = null;
            if (string.IsNullOrEmpty(controller))
            {
                problem = "The request names no controller.";
                return null;
            }
            List<Type> pages = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                .Where(t => typeof(InteractionPage).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == controller || t.Name == controller))
                .ToList();
            if (pages.Count == 1)
                return pages[0];
            problem = pages.Count == 0
                ? string.Format("No screen, dialog or controller {0} in the build.", controller)
                : string.Format("{0} names several pages ({1}); give the full name.", controller, string.Join(", ", pages.Select(p => p.FullName)));
            return null;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Reads the screen definition into MetaObjects and Controls; a named definition that is missing is an error.</summary>
        private static bool LoadDefinition(InteractionPage page, InteractionRequest request, InteractionResponse answer)
        {
            string name = page.DefinitionFileName;
            if (string.IsNullOrEmpty(name))
                name = request.xmlFile;
            if (string.IsNullOrEmpty(name))
            {
                page.RootDataObject.name = request.controller;
                return true;
            }
            string path = Path.Combine(Util.GetPathXML(), name.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(path) && File.Exists(FormPath(name)))
                path = FormPath(name);
            if (!File.Exists(path))
            {
                Failed(answer, "Screen definition not found: " + path, page.GetType().FullName);
                return false;
            }
            Screen screen = Screen.Load(path);
            page.MetaObjects.AddRange(screen.MetaObjects);
            page.Controls.AddRange(screen.View);
            page.RootDataObject.name = screen.MetaObjects.Count > 0 ? screen.MetaObjects[0].name : request.controller;
            // The fields of the meta-objects the request carries back stand in for the definition's of the same name.
            foreach (MetaObjectType carried in request.MetaObjects)
            {
                MetaObjectType loaded = page.MetaObjects.Find(carried.name);
                if (loaded == null)
                    continue;
                foreach (Field field in carried.Items)
                {
                    int at = loaded.Items.FindIndex(f => f.name == field.name);
                    if (at >= 0)
                        loaded.Items[at] = field;
                    else
                        loaded.Items.Add(field);
                }
            }
            return true;
        }

        /// <summary>On opening, fills each constrained field that a [ConstrainedStringDataHandler] of event FIND answers with its values.</summary>
        private static void FillFoundValues(InteractionPage page)
        {
            foreach (MetaObjectType metaObject in page.MetaObjects)
                foreach (ConstrainedStringField field in metaObject.Items.OfType<ConstrainedStringField>())
                {
                    Tuple<MethodInfo, ConstrainedStringDataHandlerAttribute> handler = Handlers<ConstrainedStringDataHandlerAttribute>(page)
                        .FirstOrDefault(h => h.Item2.HasEventType && h.Item2.EventType == ConstrainedStringDataEventType.FIND && h.Item2.Matches(metaObject.name, field.name, ConstrainedStringDataEventType.FIND));
                    if (handler != null)
                        field.FieldValidValue = (FieldValidValueCollection)Invoke(page, handler.Item1, null);
                }
        }

        /// <summary>The handler methods of the page's class and its bases, with their attributes of type A.</summary>
        private static IEnumerable<Tuple<MethodInfo, A>> Handlers<A>(InteractionPage page) where A : Attribute
        {
            for (Type t = page.GetType(); t != null && t != typeof(InteractionPage); t = t.BaseType)
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (A attribute in method.GetCustomAttributes(typeof(A), false))
                        yield return Tuple.Create(method, attribute);
        }

        private static object Invoke(InteractionPage page, MethodInfo method, object argument)
        {
            object[] args = method.GetParameters().Length == 0 ? new object[0] : new[] { argument };
            return method.Invoke(page, args);
        }

        private static void RunControllerEvent(InteractionPage page, InteractionRequest request, InteractionResponse answer)
        {
            Tuple<MethodInfo, InteractionControllerHandlerAttribute> handler = Handlers<InteractionControllerHandlerAttribute>(page)
                .FirstOrDefault(h => h.Item2.Matches(request.eventName, request.commandType));
            if (handler == null)
            {
                answer.SystemErrors.Add(new SystemError
                {
                    message = string.Format("No handler for event {0} ({1}) on {2}.", request.eventName, EnumNames.Canonical(request.commandType), page.GetType().Name),
                    location = page.GetType().FullName,
                });
                return;
            }
            if (page is DialogPage && !(page is WindowlessControllerDialog) && !Array.Exists(Unchecked, c => c == request.commandType) && !Validate(page, answer))
            {
                page.SetInteractionResponse(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, false, true);
                return;
            }
            Invoke(page, handler.Item1, request);
        }

        /// <summary>Checks the dialog's record against the fields of its root meta-object; false when a field fails.</summary>
        private static bool Validate(InteractionPage page, InteractionResponse answer)
        {
            MetaObjectType root = page.MetaObjects.Find(page.RootDataObject.name);
            if (root == null)
                return true;
            foreach (Field field in root.Items)
            {
                DataField value = page.RootDataRecord.Find(field.name);
                if (field.IsValid(ref value))
                    continue;
                string label = string.IsNullOrEmpty(field.caption) ? field.name : field.caption;
                bool blank = value == null || string.IsNullOrWhiteSpace(value.Value);
                answer.ValidationErrors.Add(new ValidationError
                {
                    fieldName = field.name,
                    message = field.required && blank
                        ? string.Format("{0} is required.", label)
                        : string.Format("{0} is longer than {1} characters.", label, field.maxLength),
                });
            }
            return answer.ValidationErrors.Count == 0;
        }

        private static void RunDataRequest(InteractionPage page, InteractionRequest request, InteractionResponse answer)
        {
            string objectName = request.DataRequest.objectName;
            // A list opens with the filters its meta-object carries, unless the request brings its own.
            MetaObjectType metaObject = page.MetaObjects.Find(objectName);
            if (metaObject != null && request.DataRequest.FilterSpecification.Count == 0)
                request.DataRequest.FilterSpecification.AddRange(metaObject.FilterSpecification);
            Tuple<MethodInfo, DataRequestHandlerAttribute> handler = Handlers<DataRequestHandlerAttribute>(page)
                .FirstOrDefault(h => h.Item2.Matches(objectName, request.dataRequestType));
            if (handler == null && page is IDataRequestFallback)
            {
                var rows = ((IDataRequestFallback)page).OnDataRequest(request.DataRequest);
                if (rows != null)
                    answer.DataObjects.Add(rows);
                return;
            }
            if (handler == null)
            {
                answer.SystemErrors.Add(new SystemError
                {
                    message = string.Format("No data handler for {0} ({1}) on {2}.", objectName, EnumNames.Canonical(request.dataRequestType), page.GetType().Name),
                    location = page.GetType().FullName,
                });
                return;
            }
            var data = Invoke(page, handler.Item1, request.DataRequest) as DataObject;
            if (data != null)
                answer.DataObjects.Add(data);
        }

        private static void RunConstrainedStringDataRequest(InteractionPage page, ConstrainedStringDataRequest request, InteractionResponse answer)
        {
            Tuple<MethodInfo, ConstrainedStringDataHandlerAttribute> handler = Handlers<ConstrainedStringDataHandlerAttribute>(page)
                .FirstOrDefault(h => h.Item2.Matches(request.objectName, request.fieldName, request.eventType));
            FieldValidValueCollection values = handler == null
                ? page.CallUnhandledConstrainedStringDataRequest(request.objectName, request.fieldName)
                : Invoke(page, handler.Item1, request) as FieldValidValueCollection;
            if (values != null)
                answer.FieldValidValues.AddRange(values);
        }

        private static void RunDataExportRequest(InteractionPage page, DataExportRequest request, InteractionResponse answer)
        {
            MethodInfo handler = Handlers<DataExportRequestHandlerAttribute>(page)
                .Where(h => string.Equals(h.Item2.MetaObjectName, request.objectName, StringComparison.OrdinalIgnoreCase)).Select(h => h.Item1)
                .Concat(Handlers<RequestHandlerAttribute>(page)
                    .Where(h => h.Item2.RequestType == typeof(DataExportRequest) && string.Equals(h.Item2.MetaObjectName, request.objectName, StringComparison.OrdinalIgnoreCase)).Select(h => h.Item1))
                .FirstOrDefault();
            if (handler == null)
            {
                answer.SystemErrors.Add(new SystemError { message = string.Format("No export handler for {0} on {1}.", request.objectName, page.GetType().Name), location = page.GetType().FullName });
                return;
            }
            var data = Invoke(page, handler, request) as DataObject;
            if (data != null)
                answer.DataObjects.Add(data);
        }

        /// <summary>Opens the chained target with this page's interactive and marked objects, when it is a page in the build.</summary>
        private static ChainedResponse Follow(InteractionPage page, hermesHeader header, int depth)
        {
            return FollowTo(page.ChainedTarget, page.InteractionRequest.activeObjectName, page.MarkedObjects, page.InteractiveObjects, header, depth);
        }

        /// <summary>Opens the target (application, assembly, class) with these interactive and marked objects, when it is a page or plug-in in the build.</summary>
        private static ChainedResponse FollowTo(string[] target, string activeObjectName, MarkedObjectCollection marked, InteractiveObjects interactive, hermesHeader header, int depth)
        {
            var chained = new ChainedResponse { application = target[0], assembly = target[1], className = target[2] };
            Type type = MessageBus.FindTarget(target[1], target[2]);
            if (type == null)
                chained.reason = "not in the build";
            else if (!typeof(InteractionPage).IsAssignableFrom(type) && !IsPlugin(type))
                chained.reason = type.FullName + " is not a screen, dialog or controller";
            else if (depth >= MaxChainDepth)
                chained.reason = "chained too deep";
            if (chained.reason != null)
                return chained;
            var next = new InteractionRequest
            {
                controller = type.FullName,
                commandType = KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN,
                activeController = target[2],
                activeObjectName = activeObjectName,
                MarkedObjects = marked,
                InteractiveObjects = interactive,
            };
            chained.followed = true;
            chained.InteractionResponse = Run(next, header, depth + 1);
            return chained;
        }
    }
}
