/*
 * Carries a timestamp through a service description so that clients can tell when it changes. On
 * export, the attribute, placed on a contract interface, clears the port type's documentation and
 * appends one element. That element holds the current UTC time in its culture's universal sortable
 * pattern, along with the culture's name. On import, the importer reads the first such element
 * back, parses the time with the named culture, and adds a new attribute holding both values to
 * the imported contract's behaviors. The endpoint repository later looks for it there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web.Services.Description;
using System.Xml.Schema;
using System.Xml;

namespace ServiceModel.Metadata
{
    public class WsdlContractTimestampImporter : IWsdlImportExtension
    {
        public WsdlContractTimestampImporter()
        {
        }

        public void BeforeImport(ServiceDescriptionCollection wsdlDocuments, XmlSchemaSet xmlSchemas, ICollection<XmlElement> policy)
        {

        }

        public void ImportContract(WsdlImporter importer, WsdlContractConversionContext context)
        {
            // A port type without documentation gets no timestamp behavior, and the repository
            // then treats its address as uncached.
            if (!string.IsNullOrEmpty(context.WsdlPortType.Documentation))
            {
                WsdlContractTimestampAttribute wsdlContractTimestampAttribute = new WsdlContractTimestampAttribute();
                DateTime? timestamp = null;
                CultureInfo cultureInfo = null;

                // Only the first matching element is read. A missing cultureName or timeStamp
                // attribute causes a null reference when its Value is read, and text that does not
                // match the pattern makes ParseExact throw. Either exception leaves the import.
                if (context.WsdlPortType.DocumentationElement.GetElementsByTagName(WsdlContractTimestampAttribute.ContractWsdlTimestampElementName, WsdlContractTimestampAttribute.ContractWsdlTimestampNamespace).Count > 0)
                {
                    XmlNodeList xmlNodeList = context.WsdlPortType.DocumentationElement.GetElementsByTagName(WsdlContractTimestampAttribute.ContractWsdlTimestampElementName, WsdlContractTimestampAttribute.ContractWsdlTimestampNamespace);
                    cultureInfo = new CultureInfo(xmlNodeList[0].Attributes[WsdlContractTimestampAttribute.CultureNameAttributeName].Value);
                    // The universal sortable pattern is the same for every culture, yyyy'-'MM'-'dd
                    // HH':'mm':'ss'Z', so the parsed value has whole-second precision.
                    timestamp = DateTime.ParseExact(xmlNodeList[0].Attributes[WsdlContractTimestampAttribute.TimeStampAttributeName].Value, cultureInfo.DateTimeFormat.UniversalSortableDateTimePattern, cultureInfo);
                }

                // The timestamp has a value only if the element was found, so the behavior is
                // added only for descriptions exported with this attribute.
                if (timestamp.HasValue)
                {
                    wsdlContractTimestampAttribute.CultureInfo = cultureInfo;
                    wsdlContractTimestampAttribute.TimeStamp = timestamp.Value;
                    context.Contract.Behaviors.Add(wsdlContractTimestampAttribute);
                }
            }
        }

        public void ImportEndpoint(WsdlImporter importer, WsdlEndpointConversionContext context)
        {
        }
    }

	/// <summary>
	/// Adds nothing to the runtime as a contract behavior. Its effect is the element written in
	/// ExportContract, and on the client it serves as the carrier of TimeStamp and CultureInfo.
	/// </summary>
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public sealed class WsdlContractTimestampAttribute : Attribute, IWsdlExportExtension, IContractBehavior
	{
        public static readonly string ContractWsdlTimestampNamespace = "http://schema.example/ServiceModel/Wsdl";
		public static readonly string PrefixContractWsdlTimestampElementName = "rd";
        public static readonly string ContractWsdlTimestampElementName = "contractWsdlTimestamp";
        public static readonly string TimeStampAttributeName = "timeStamp";
        public static readonly string CultureNameAttributeName = "cultureName";

        /// <summary>
        /// Set to the current UTC time on each export, or from the parsed element on import.
        /// </summary>
        private DateTime _timeStamp;
        private CultureInfo _cultureInfo;

		/// <summary>
		/// Uses the culture current on the constructing thread at the time the attribute is built.
		/// </summary>
		public WsdlContractTimestampAttribute()
		{
			this._cultureInfo = CultureInfo.CurrentCulture;
		}

		public WsdlContractTimestampAttribute(int cultureId)
			: this(cultureId, true)
		{
		}

		/// <summary>
		/// The chosen culture formats the exported timestamp. Its name is written next to the
		/// timestamp so the importer can parse with the same culture.
		/// </summary>
		public WsdlContractTimestampAttribute(int cultureId, bool useUserOverrides)
		{
			this._cultureInfo = new CultureInfo(cultureId, useUserOverrides);
		}

		public WsdlContractTimestampAttribute(string cultureName)
			: this(cultureName, true)
		{
		}

		public WsdlContractTimestampAttribute(string cultureName, bool useUserOverrides)
		{
			this._cultureInfo = new CultureInfo(cultureName, useUserOverrides);
		}

		public DateTime TimeStamp
		{
			get { return this._timeStamp; }
			set { this._timeStamp = value; }
		}

		public CultureInfo CultureInfo
		{
			get { return this._cultureInfo; }
			set { this._cultureInfo = value; }
		}

		public void AddBindingParameters(ContractDescription description, ServiceEndpoint endpoint, BindingParameterCollection parameters)
		{
		}

		public void ApplyClientBehavior(ContractDescription description, ServiceEndpoint endpoint, ClientRuntime proxy)
		{
		}

		public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
        }

		public void Validate(ContractDescription description, ServiceEndpoint endpoint)
		{
		}

		public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// Remove the default documentation
			context.WsdlPortType.Documentation = string.Empty;

            // The element must come from the document that owns the documentation element, because
            // AppendChild rejects nodes created by another document.
            XmlDocument xmlDocument = context.WsdlPortType.DocumentationElement.OwnerDocument;

            XmlElement timestampElement = xmlDocument.CreateElement(PrefixContractWsdlTimestampElementName, ContractWsdlTimestampElementName, ContractWsdlTimestampNamespace);

            // The timestamp is the UTC time of each export, which the universal pattern's Z
            // designates, so every new description request produces a new value and the client
            // sees it as changed.
            _timeStamp = DateTime.UtcNow;
			// The text ends in a literal Z and drops fractions of a second. Two exports within the
			// same second therefore write the same text.
			timestampElement.SetAttribute(TimeStampAttributeName, this._timeStamp.ToString(this._cultureInfo.DateTimeFormat.UniversalSortableDateTimePattern, this._cultureInfo.DateTimeFormat));
			timestampElement.SetAttribute(CultureNameAttributeName, this._cultureInfo.Name);

            context.WsdlPortType.DocumentationElement.AppendChild(timestampElement);
		}

		public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
		{
		}
	}
}
