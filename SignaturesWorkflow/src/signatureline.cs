/*
 * Lists the signature lines in an Office Open XML package that have not been signed yet.
 * GetSigLines opens the package from the stream, follows the package-level officeDocument
 * relationship to the main part, and selects every o:signatureline element in it. It then follows
 * the digital-signature origin relationship to each signature part and collects its sigs:SetupID.
 * Only lines whose id is not among those SetupIDs are returned. The package and document part are
 * held in fields, so GetStartPart and GetSignedIds only work inside GetSigLines' using block.
 */
using System;
using System.Xml;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.Office.Samples.ECM.Activities;
using System.IO;
using System.IO.Packaging;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.Office.Samples.ECM.Workflow
{
    /// <summary>
    /// One unsigned signature line: its setup id, provider id and three suggested-signer strings.
    /// When built by CreateSignatureLine, the three strings are empty rather than null if their
    /// attributes are missing.
    /// </summary>
    [Serializable]
    public class SignatureLine
    {
        public Guid ID;
        public Guid ProviderID;
        public string SuggestedSigner = null;
        public string SuggestedSignerTitle = null;
        public string SuggestedSignerEmail = null;

        /// <summary>
        /// Leaves ProviderID as Guid.Empty and all three signer fields null.
        /// </summary>
        public SignatureLine(Guid id)
        {
            this.ID = id;
        }

        public SignatureLine(Guid id, Guid providerID, string suggestedSigner, string suggestedSignerTitle, string suggestedSignerEmail)
        {
            this.ID = id;
            this.ProviderID = providerID;
            this.SuggestedSigner = suggestedSigner;
            this.SuggestedSignerTitle = suggestedSignerTitle;
            this.SuggestedSignerEmail = suggestedSignerEmail;
        }
    }

    public class SignatureLineHelper
    {
        /// <summary>
        /// Assigned by GetSigLines and used by the private helpers during that call.
        /// </summary>
        private Package OfficePackage = null;
        private PackagePart OfficeDocPart = null;

        public string OfficeDocumentRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        /// <summary>
        /// Package-level relationship type that leads to the signature origin part.
        /// </summary>
        public string SignatureRelType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
        /// <summary>
        /// Relationship type that leads from the origin part to each individual signature part.
        /// </summary>
        public string SignatureLineRelType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";

        public SignatureLineHelper()
        {
        }
        public List<SignatureLine> GetSigLines(MemoryStream ms)
        {
            // The package is closed when the scan ends, also when it throws.
            using (this.OfficePackage = Package.Open(ms))
            {
                this.OfficeDocPart = this.GetStartPart(this.OfficeDocumentRelType);

                List<SignatureLine> sigList = new List<SignatureLine>();

                XmlNodeList sigNodeList = this.GetSignatureNodes(this.OfficeDocPart);
                // Collected once before the loop, so every line is tested against the full set.
                // For example, three lines where one has a signature part with a matching SetupID
                // give a list of two.
                List<Guid> signedIds = this.GetSignedIds();

                if (sigNodeList.Count > 0)
                {
                    foreach (XmlNode sigNode in sigNodeList)
                    {
                        // The id attribute is the value compared with each signature's SetupID.
                        Guid setupID = new Guid(sigNode.Attributes.GetNamedItem("id").Value);
                        Guid providerID = new Guid(sigNode.Attributes.GetNamedItem("provid").Value);
                        if (!signedIds.Contains(setupID))
                        {
                            sigList.Add(CreateSignatureLine(sigNode, providerID, setupID));
                        }
                    }
                }

                return sigList;
            }
        }

        /// <summary>
        /// GetNamedItem returns null for an absent attribute, so reading .Value throws
        /// NullReferenceException. Each catch turns that case into an empty string.
        /// </summary>
        private SignatureLine CreateSignatureLine(XmlNode node, Guid providerID, Guid setupID)
        {
            string suggestedSigner = null;
            string suggestedSignerTitle = null;
            string suggestedSignerEmail = null;

            try
            {
                suggestedSigner = node.Attributes.GetNamedItem("o:suggestedsigner").Value;
            }
            catch (NullReferenceException)
            {
                suggestedSigner = String.Empty;
            }

            try
            {
                // The suggestedsigner2 attribute fills the title field.
                suggestedSignerTitle = node.Attributes.GetNamedItem("o:suggestedsigner2").Value;
            }
            catch (NullReferenceException)
            {
                suggestedSignerTitle = String.Empty;
            }

            try
            {
                suggestedSignerEmail = node.Attributes.GetNamedItem("o:suggestedsigneremail").Value;
            }
            catch (NullReferenceException)
            {
                suggestedSignerEmail = String.Empty;
            }

            SignatureLine signatureLine = new SignatureLine(setupID, providerID, suggestedSigner, suggestedSignerTitle, suggestedSignerEmail);
            return signatureLine;
        }

        /// <summary>
        /// Returns the part targeted by a package-level relationship of the given type, or null
        /// when there is none. If several match, the loop overwrites the URI, so the last one wins.
        /// </summary>
        private PackagePart GetStartPart(string relationshipType)
        {
            Uri startPartUri = null;

            PackageRelationshipCollection pkgRelCol = this.OfficePackage.GetRelationshipsByType(relationshipType);
            if (pkgRelCol.Count<PackageRelationship>() > 0)
            {
                foreach (PackageRelationship pkgRel in OfficePackage.GetRelationshipsByType(relationshipType))
                {
                    // Package-level targets are resolved against the root "/" to get an absolute
                    // part URI.
                    startPartUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), pkgRel.TargetUri);
                }
            }

            if (startPartUri != null)
            {
                return OfficePackage.GetPart(startPartUri);
            }

            return null;
        }

        /// <summary>
        /// Loads the part's XML and maps the "o" prefix to the office namespace. The XPath then
        /// finds signature lines at any depth. With XmlResolver set to null, external entities or
        /// DTDs referenced by the part are not fetched.
        /// </summary>
        private XmlNodeList GetSignatureNodes(PackagePart documentPart)
        {
            string officeNameSpace = "urn:schemas-microsoft-com:office:office";
            NameTable documentNameTable = new NameTable();

            XmlNamespaceManager documentNsManager = new XmlNamespaceManager(documentNameTable);
            documentNsManager.AddNamespace("o", officeNameSpace);

            XmlDocument documentXmlDoc = new XmlDocument(documentNameTable);
            documentXmlDoc.XmlResolver = null;
            using (Stream documentStream = documentPart.GetStream())
            {
                documentXmlDoc.Load(documentStream);
            }

            XmlNodeList nl = documentXmlDoc.SelectNodes("//o:signatureline", documentNsManager);
            return nl;
        }

        private List<Guid> GetSignedIds()
        {
            // Current package is the DocumentPackagePart. Look for the sigOrigin part
            // Go look at each sig via their rels

            PackagePart sigOriginPart = this.GetStartPart(this.SignatureRelType);
            // Stays empty when the package has no signature origin part, so every signature line
            // counts as unsigned.
            List<Guid> signedIds = new List<Guid>();

            if (sigOriginPart != null)
            {
                PackagePart sigPart = null;
                Uri sigUri = null;
                foreach (PackageRelationship pkgRel in sigOriginPart.GetRelationshipsByType(this.SignatureLineRelType))
                {
                    // Targets here are resolved relative to the origin part's own URI, not the
                    // package root.
                    sigUri = PackUriHelper.ResolvePartUri(sigOriginPart.Uri, pkgRel.TargetUri);
                    sigPart = this.OfficePackage.GetPart(sigUri);

                    NameTable SigTable = new NameTable();
                    XmlNamespaceManager SigManager = new XmlNamespaceManager(SigTable);
                    SigManager.AddNamespace(string.Empty, "http://www.w3.org/2000/09/xmldsig#");
                    // Only the "sigs" prefix is used by the query below.
                    SigManager.AddNamespace("sigs", "http://schemas.microsoft.com/office/2006/digsig");

                    XmlDocument SigXmlDoc = new XmlDocument(SigTable);
                    SigXmlDoc.XmlResolver = null;
                    using (Stream stream = sigPart.GetStream())
                    {
                        SigXmlDoc.Load(stream);
                    }

                    // Reads the first SetupID in the signature part and parses its text as a Guid,
                    // which accepts the braced form.
                    XmlNode node = SigXmlDoc.SelectSingleNode("//sigs:SetupID", SigManager);
                    signedIds.Add(new Guid(node.InnerXml));
                }
            }
            return signedIds;
        }
    }
}
