/* Stand-in for msi.dll (Windows Installer, a host program): the entry points the MSI library
 * declares. It installs nothing. It keeps the external UI handler and, for a package file that
 * exists, sends it the messages of an installation in Windows Installer's formats (ActionStart,
 * Progress reset, ActionData and progress reports, Terminate); for a missing package it fails with
 * ERROR_INSTALL_PACKAGE_OPEN_FAILED, as Windows Installer does. */
#include <stdio.h>
#include <unistd.h>

typedef int (*INSTALLUI_HANDLERA)(void *context, unsigned int type, const char *message);

#define INSTALLMESSAGE_ACTIONSTART 0x08000000u
#define INSTALLMESSAGE_ACTIONDATA 0x09000000u
#define INSTALLMESSAGE_PROGRESS 0x0A000000u
#define INSTALLMESSAGE_TERMINATE 0x0D000000u
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619u

static INSTALLUI_HANDLERA handler;
static unsigned int filter;
static void *handler_context;
static int ui_level = 5;

int MsiSetInternalUI(int level, void *window)
{
	int old = ui_level;
	ui_level = level;
	return old;
}

INSTALLUI_HANDLERA MsiSetExternalUIA(INSTALLUI_HANDLERA new_handler, unsigned int new_filter, void *context)
{
	INSTALLUI_HANDLERA old = handler;
	handler = new_handler;
	filter = new_filter;
	handler_context = context;
	return old;
}

unsigned int MsiCloseHandle(void *handle)
{
	return 0;
}

static void send(unsigned int type, const char *message)
{
	if (handler && (filter & type) == type)
		handler(handler_context, type, message);
}

unsigned int MsiInstallProductA(const char *package, const char *command_line)
{
	char text[1024];
	int i;
	const char *path = package;

	/* Windows paths of the callers are taken as they are, with '\' read as '/'. */
	for (i = 0; path[i] && i < (int)sizeof(text) - 1; i++)
		text[i] = path[i] == '\\' ? '/' : path[i];
	text[i] = 0;
	if (access(text, R_OK) != 0)
		return ERROR_INSTALL_PACKAGE_OPEN_FAILED;

	snprintf(text, sizeof text, "Action 12:00:00: InstallFiles. Copying new files (%s)", command_line ? command_line : "");
	send(INSTALLMESSAGE_ACTIONSTART, text);
	send(INSTALLMESSAGE_PROGRESS, "1: 0 2: 100 3: 0 4: 1 ");
	for (i = 1; i <= 4; i++) {
		send(INSTALLMESSAGE_PROGRESS, "1: 1 2: 0 3: 0 ");
		snprintf(text, sizeof text, "File: file%d.dat, Directory: %s, Size: 1024", i, package);
		send(INSTALLMESSAGE_ACTIONDATA, text);
		send(INSTALLMESSAGE_PROGRESS, "1: 2 2: 25 ");
	}
	send(INSTALLMESSAGE_TERMINATE, "");
	return 0;
}
