// Stand-in for the platform's interaction dispatcher (continued): the application plug-ins (Pridavex.Application
// GenericPluginBase and its kin: ApplicationBase, WindowlessBase, ...) that an interaction reaches, by its
// controller or by a page's chained response. The request goes to the plug-in over the bus as an
// InteractionDialogRequest (command, controller pressed as eventName, list, marked rows, interactive objects,
// the dialog's record, a pre-controller's answer); its DialogResponse comes back as the InteractionResponse (response, record and
// messages, validation errors, the form's meta-objects and view, the interactive objects it hands on). A
// response that forwards to another class (conduit, plugin, className) is followed as a chained response.
using System;
using System.Collections.Generic;
using System.Linq;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Presentation
{
    public static partial class InteractionHost
    {
        private static bool IsPlugin(Type type)
        {
            return typeof(GenericPluginBase).IsAssignableFrom(type) && !type.IsAbstract;
        }

        /// <summary>The application plug-in of that name (or full name) among the loaded assemblies, or null.</summary>
        private static Type FindPlugin(string controller)
        {
            if (string.IsNullOrEmpty(controller))
                return null;
            List<Type> plugins = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                .Where(t => IsPlugin(t) && (t.FullName == controller || t.Name == controller)).ToList();
            return plugins.Count == 1 ? plugins[0] : plugins.FirstOrDefault(t => t.FullName == controller);
        }

        private static string FormPath(string name)
        {
            return System.IO.Path.Combine(System.IO.Path.Combine(Util.GetPathXML(), "Form"), name.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>Sends the request to the plug-in and reads its answer.</summary>
        private static InteractionResponse RunPlugin(Type type, InteractionRequest request, hermesHeader header, int depth)
        {
            var answer = new InteractionResponse { controller = type.FullName };
            var dialogRequest = new InteractionDialogRequest
            {
                commandType = request.commandType,
                activeController = request.eventName ?? request.activeController ?? "",
                activeObjectName = request.activeObjectName,
                argument = request.argument,
                MarkedObjects = request.MarkedObjects ?? new MarkedObjectCollection(),
                InteractiveInput = request.InteractiveObjects ?? new InteractiveObjects(),
                PreController = request.PreController,
            };
            if (request.RootDataRecord != null)
            {
                dialogRequest.DataObject = new DataObject(type.Name);
                dialogRequest.DataObject.DataRecord.Add(request.RootDataRecord);
            }
            hermes message = MessageBus.Send(MessageBus.Create(header, dialogRequest.ToXml(), type.Namespace, type.Namespace, type.Name));
            response result = message.MTTransaction.Response;
            if (result.errors != null && result.errors.SysError != null)
                answer.SystemErrors.Add(new SystemError { message = result.errors.SysError.Message, location = result.errors.SysError.Location });
            answer.InteractiveObjects = dialogRequest.InteractiveInput;
            answer.MarkedObjects = dialogRequest.MarkedObjects;
            DialogResponse dialog = string.IsNullOrEmpty(result.Data) ? null : DialogResponse.Read(result.Data);
            if (dialog == null || dialog.Response == null)
            {
                answer.Response = new Response { code = answer.SystemErrors.Count > 0 ? KS_RESPONSE_CODES.ERROR : KS_RESPONSE_CODES.OK };
                return answer;
            }
            Response response = dialog.Response;
            foreach (InteractiveObject output in response.InteractiveOutput_)
                answer.InteractiveObjects.Add(output.name, output.Value);
            InteractiveInterface form = response.InteractiveInterface;
            if (form != null)
            {
                if (form.MarkedObjects != null && form.MarkedObjects.Count > 0)
                    answer.MarkedObjects = form.MarkedObjects;
                answer.MetaObjects.AddRange(form.Items.OfType<MetaObjectType>());
                if (form.View != null)
                    answer.Controls.Add(form.View);
                else if (form.RootControlView != null)
                    answer.Controls.Add(form.RootControlView);
            }
            answer.RootDataObject = form != null && form.DataObject != null ? form.DataObject : dialog.DataObject;
            answer.ValidationErrors.AddRange(dialog.ValidationErrors);
            if (answer.SystemErrors.Count > 0 && response.code == KS_RESPONSE_CODES.OK)
                response.code = KS_RESPONSE_CODES.ERROR;
            string forward = response.className;
            string[] target = string.IsNullOrEmpty(forward) ? null : new[] { response.conduit, response.plugin, forward };
            response.InteractiveInterface = null;
            response.InteractiveOutput_ = null;
            answer.Response = response;
            if (target != null)
                answer.Chained = FollowTo(target, request.activeObjectName, answer.MarkedObjects, answer.InteractiveObjects, header, depth);
            return answer;
        }
    }
}
