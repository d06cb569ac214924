/* Stand-in for ElriNiaLorsatroClientCA.dll, the Internet Connection Sharing helper (an OS host
 * feature): it shares nothing. Each call succeeds (TRUE) for a non-empty adapter id and fails
 * (FALSE) for an empty one. */
static int adapter_given(const char *id) { return id != 0 && id[0] != 0; }

int EnableICSSharingExtern(const char *id) { return adapter_given(id); }
int EnableICSSharingIntern(const char *id) { return adapter_given(id); }
int EnableLorsatroExtern(const char *id) { return adapter_given(id); }
