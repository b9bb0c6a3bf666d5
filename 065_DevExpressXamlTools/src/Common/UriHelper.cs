/*
 * Opens a read stream for a string or Uri source and reports the failures it checks through the
 * out exception instead of throwing. A relative source is resolved against the base URI of the
 * given element. File and UNC paths open a shared read FileStream, HTTP and HTTPS return the live
 * response stream, and other schemes go through WPF application resource lookup with a buffered
 * WebRequest fallback.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Resources;

namespace DevExpress.XamlTools.Common {
	internal class UriHelper {
		public static Stream GetStreamFromStringOrUrl(Object source, UIElement uiElement, out Exception streamException) {
			Stream resultStream = null;
			Uri sourceUri;
			Uri baseUri = null;
			streamException = null;
			if(source is String) {
				sourceUri = new Uri((String)source, UriKind.RelativeOrAbsolute);
			} else if(source is Uri) {
				sourceUri = (Uri)source;
				// An empty Uri returns null without setting an exception, unlike the other failure
				// paths.
				if(sourceUri.OriginalString == null || sourceUri.OriginalString == "") {
					return null;
				}
			} else {
				streamException = new Exception("Source must be string or Uri!");
				return null;
			}
			if(!sourceUri.IsAbsoluteUri && uiElement != null) {
				baseUri = BaseUriHelper.GetBaseUri(uiElement);
			}
			Uri absoluteUri;
			if(baseUri != null) {
				absoluteUri = new Uri(baseUri, sourceUri);
			} else {
				absoluteUri = sourceUri;
			}
			// Reached when the source is relative and no base URI was found to resolve it.
			if(!absoluteUri.IsAbsoluteUri) {
				streamException = new Exception("Cannot get Absolute Uri from Source!");
				return null;
			}
			// Pack URIs carry authorities such as "application:,,," and "siteOfOrigin:,,,", which
			// are compared case-insensitively below.
			const String delimeters = ":,,,";
			String schemeAppReference = "siteOfOrigin" + delimeters;
			String schemePackAppReference = "application" + delimeters;
			if(absoluteUri.IsFile || absoluteUri.IsUnc) {
				resultStream = new FileStream(absoluteUri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
			} else if(absoluteUri.Scheme == Uri.UriSchemeHttp || absoluteUri.Scheme == Uri.UriSchemeHttps) {
				WebRequest request = WebRequest.Create(absoluteUri);
				if(request != null) {
					resultStream = request.GetResponse().GetResponseStream();
				} else {
					streamException = new Exception("Cannot create WebRequest from Uri!");
					return null;
				}
			} else {
				Boolean isFake = false;
				StreamResourceInfo info = null;
				// Without a running Application the resource lookups are skipped and isFake is
				// set, so a failed fallback returns null with no exception instead of an error.
				if(Application.Current != null) {
					if(String.Compare(absoluteUri.Authority, schemeAppReference, true) == 0) {
						info = Application.GetRemoteStream(absoluteUri);
					} else if(String.Compare(absoluteUri.Authority, schemePackAppReference, true) == 0) {
						info = Application.GetContentStream(absoluteUri);
						if(info == null) {
							info = Application.GetResourceStream(absoluteUri);
						}
					}
				} else {
					info = null;
					isFake = true;
				}
				if(info != null) {
					resultStream = info.Stream;
				} else {
					// The fallback reads the whole response into memory byte by byte when a
					// positive length is reported; any exception is swallowed, leaving
					// resultStream null.
					try {
						WebRequest request = WebRequest.Create(absoluteUri);
						if(request != null) {
							using(WebResponse response = request.GetResponse()) {
								if(response.ContentLength > 0) {
									Byte[] data = new Byte[response.ContentLength];
									using(Stream fakeStream = response.GetResponseStream()) {
										for(Int32 i = 0; i < Convert.ToInt32(response.ContentLength); i++) {
											data[i] = Convert.ToByte(fakeStream.ReadByte());
										}
									}
									resultStream = new MemoryStream(data);
								}
							}
						}
					} catch { }
				}
				if(resultStream == null && !isFake) {
					streamException = new Exception("Cannot resolve URI's Host!");
					return null;
				}
			}
			return resultStream;
		}
	}
}
