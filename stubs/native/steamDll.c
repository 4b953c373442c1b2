/* Stand-in for the community platform library "steamDll": one logged-on user from
   PLATFORM_USER_ID / PLATFORM_USER_NAME / PLATFORM_DATA_DIR, stats and achievements kept in
   <data dir>/stats.txt (an achievement is unlocked only when the game unlocks it), leaderboards shared by every user
   of the same HOME in $HOME/.platform-stand-in/leaderboards.txt, no friends, a blank avatar for the user.
   It checks nothing. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <ctype.h>
#include <fcntl.h>
#include <pthread.h>
#include <unistd.h>
#include <sys/file.h>
#include <sys/stat.h>

#define MAXS 128
#define MAXA 256
#define MAXB 64
typedef struct { char board[128]; uint32_t id, score; char name[256]; } Row;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int ready, nStats, nAch, nUnlocked, nBoards, nLast;
static uint32_t userId;
static char userName[256], dataDir[4096], statsFile[4200], boardFile[4200];
static struct { char name[96]; int32_t val; } stats[MAXS];
static char achApi[MAXA][96], achName[MAXA][128], achDesc[MAXA][160], unlocked[MAXA][96], boards[MAXB][128];
static Row *last;
static uint32_t lastRank[1024];

static void mkdirs(const char *p) {
	char b[4200];
	snprintf(b, sizeof b, "%s", p);
	for (char *s = b + 1; *s; s++) if (*s == '/') { *s = 0; mkdir(b, 0777); *s = '/'; }
	mkdir(b, 0777);
}

static void setup(void) {
	if (ready) return;
	const char *v = getenv("PLATFORM_USER_ID"), *home = getenv("HOME");
	if (!home || !*home) home = "/tmp";
	userId = v && *v ? (uint32_t)strtoul(v, 0, 10) : 1001;
	v = getenv("PLATFORM_USER_NAME");
	snprintf(userName, sizeof userName, "%s", v && *v ? v : "Player");
	for (char *c = userName; *c; c++) if (*c == '\t' || *c == '\n' || *c == '\r') *c = ' ';
	v = getenv("PLATFORM_DATA_DIR");
	char cwd[2048] = "";
	if (v && *v && *v != '/' && !getcwd(cwd, sizeof cwd)) cwd[0] = 0;
	if (v && *v) snprintf(dataDir, sizeof dataDir, "%s%s%s", cwd, *cwd ? "/" : "", v);
	else snprintf(dataDir, sizeof dataDir, "%s/.platform-stand-in/%u", home, userId);
	for (size_t n = strlen(dataDir); n > 1 && dataDir[n - 1] == '/'; n--) dataDir[n - 1] = 0;
	mkdirs(dataDir);
	snprintf(statsFile, sizeof statsFile, "%s/stats.txt", dataDir);
	snprintf(boardFile, sizeof boardFile, "%s/.platform-stand-in", home);
	mkdirs(boardFile);
	strcat(boardFile, "/leaderboards.txt");
	ready = 1;
}

#define LOCKED(...) do { pthread_mutex_lock(&mu); setup(); __VA_ARGS__; pthread_mutex_unlock(&mu); } while (0)

int InitSteam(void) { LOCKED(); return 1; }
void FreeSteam(void) {}
int IsLogOn(void) { LOCKED(); return 1; }
uint32_t GetAccountID(void) { LOCKED(); return userId; }
const char *GetLocalUserName(void) { LOCKED(); return userName; }
const char *GetSteamUserDataFolder(void) { LOCKED(); return dataDir; }
static uint8_t avatar[32 * 32 * 4];
const void *GetLocalUserAvatarImage(uint32_t *size, uint32_t *w, uint32_t *h) { *w = *h = 32; *size = sizeof avatar; return avatar; }
void LaunchSteamOverlayWithBrowser(const char *url) { fprintf(stderr, "platform overlay browser: %s\n", url ? url : ""); }

/* ---- stats and achievements: lines "stat NAME VALUE" and "achievement NAME" ---- */
int InitStatsAchievement(uint32_t n) { LOCKED(); return n <= MAXA; }
void FreeStatsAchievement(void) { LOCKED(nStats = nUnlocked = 0); }

static int isUnlocked(const char *api) {
	for (int i = 0; i < nUnlocked; i++) if (!strcmp(unlocked[i], api)) return 1;
	return 0;
}

static int saveStats(void) {
	char tmp[4300];
	snprintf(tmp, sizeof tmp, "%s.tmp", statsFile);
	FILE *f = fopen(tmp, "w");
	if (!f) return 0;
	for (int i = 0; i < nStats; i++) fprintf(f, "stat %s %d\n", stats[i].name, stats[i].val);
	for (int i = 0; i < nUnlocked; i++) fprintf(f, "achievement %s\n", unlocked[i]);
	return fclose(f) == 0 && rename(tmp, statsFile) == 0;
}

static int findStat(const char *name, int add) {
	for (int i = 0; i < nStats; i++) if (!strcmp(stats[i].name, name)) return i;
	if (!add || nStats == MAXS || strlen(name) >= sizeof stats[0].name || strpbrk(name, " \t\r\n")) return -1;
	strcpy(stats[nStats].name, name);
	stats[nStats].val = 0;
	return nStats++;
}

void SetAchievementAPI(int idx, const char *api) {
	if (idx < 0 || idx >= MAXA || !api || strlen(api) >= sizeof achApi[0]) return;
	LOCKED({
		strcpy(achApi[idx], api);
		/* plain text made from the API name: ONE_MILLION_POINTS -> "One Million Points" / "One million points" */
		size_t k;
		for (k = 0; api[k]; k++) {
			char c = api[k] == '_' ? ' ' : api[k];
			achName[idx][k] = k == 0 || api[k - 1] == '_' ? toupper((unsigned char)c) : tolower((unsigned char)c);
			achDesc[idx][k] = k == 0 ? toupper((unsigned char)c) : tolower((unsigned char)c);
		}
		achName[idx][k] = achDesc[idx][k] = 0;
		if (idx >= nAch) nAch = idx + 1;
	});
}

int RequestStatsAndAchievements(void) {
	LOCKED({
		nStats = nUnlocked = 0;
		FILE *f = fopen(statsFile, "r");
		char line[256], name[96];
		int v;
		while (f && fgets(line, sizeof line, f)) {
			if (sscanf(line, "stat %95s %d", name, &v) == 2) { int i = findStat(name, 1); if (i >= 0) stats[i].val = v; }
			else if (sscanf(line, "achievement %95s", name) == 1 && nUnlocked < MAXA && !isUnlocked(name)) strcpy(unlocked[nUnlocked++], name);
		}
		if (f) fclose(f);
	});
	return 1;
}

int GetStat(const char *name, int32_t *out) {
	LOCKED({ int i = name ? findStat(name, 0) : -1; *out = i >= 0 ? stats[i].val : 0; });
	return name != NULL;
}

int SetStat(const char *name, int32_t v) {
	int i = -1;
	LOCKED({ if (name && (i = findStat(name, 1)) >= 0) stats[i].val = v; });
	return i >= 0;
}

int CommitStats(void) {
	int ok;
	LOCKED(ok = saveStats());
	return ok;
}

const char *GetAchievementName(int idx) { return idx >= 0 && idx < nAch && achApi[idx][0] ? achName[idx] : NULL; }
const char *GetAchievementDescription(int idx) { return idx >= 0 && idx < nAch && achApi[idx][0] ? achDesc[idx] : NULL; }
int GetAchievementStatus(int idx) { int r = 0; LOCKED(r = idx >= 0 && idx < nAch && achApi[idx][0] && isUnlocked(achApi[idx])); return r; }
const void *GetAchievementIcon(int idx, uint32_t *size, uint32_t *w, uint32_t *h) { *size = *w = *h = 0; return NULL; }

int SetAchievement(int idx) {
	int ok = 0;
	LOCKED({
		if (idx >= 0 && idx < nAch && achApi[idx][0]) {
			if (!isUnlocked(achApi[idx]) && nUnlocked < MAXA) strcpy(unlocked[nUnlocked++], achApi[idx]);
			ok = saveStats();
		}
	});
	return ok;
}

/* ---- leaderboards: lines "board<TAB>user id<TAB>best score<TAB>user name" ---- */
int InitLeaderboards(void) { LOCKED(); return 1; }
void FreeLeaderboards(void) { LOCKED({ free(last); last = NULL; nLast = 0; }); }

uint64_t FindLeaderboard(const char *name) {
	uint64_t h = 0;
	if (!name || !*name || strlen(name) >= sizeof boards[0] || strpbrk(name, "\t\r\n")) return 0;
	LOCKED({
		for (int i = 0; i < nBoards && !h; i++) if (!strcmp(boards[i], name)) h = i + 1;
		if (!h && nBoards < MAXB) { strcpy(boards[nBoards++], name); h = nBoards; }
	});
	return h;
}

static Row *readRows(FILE *f, int *n) {
	int cap = 64;
	Row *r = malloc(sizeof(Row) * cap);
	char line[1024], *save;
	*n = 0;
	while (f && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		char *b = strtok_r(line, "\t", &save), *id = strtok_r(NULL, "\t", &save), *sc = strtok_r(NULL, "\t", &save), *nm = strtok_r(NULL, "", &save);
		if (!b || !id || !sc) continue;
		if (*n == cap) r = realloc(r, sizeof(Row) * (cap *= 2));
		snprintf(r[*n].board, sizeof r->board, "%s", b);
		snprintf(r[*n].name, sizeof r->name, "%s", nm ? nm : "");
		r[*n].id = (uint32_t)strtoul(id, 0, 10);
		r[(*n)++].score = (uint32_t)strtoul(sc, 0, 10);
	}
	return r;
}

static int byScore(const void *a, const void *b) {
	const Row *x = a, *y = b;
	return x->score != y->score ? (x->score < y->score ? 1 : -1) : (x->id > y->id) - (x->id < y->id);
}

int UpdateLeaderboard(uint64_t h, uint32_t score) {
	int ok = 0;
	LOCKED({
		int fd = h && h <= (uint64_t)nBoards ? open(boardFile, O_RDWR | O_CREAT, 0666) : -1;
		FILE *f = fd >= 0 ? fdopen(fd, "r+") : NULL;
		if (f && flock(fd, LOCK_EX) == 0) {
			int n, found = 0;
			Row *r = readRows(f, &n);
			for (int i = 0; i < n; i++)
				if (!strcmp(r[i].board, boards[h - 1]) && r[i].id == userId) {
					found = 1;
					if (score > r[i].score) r[i].score = score; /* keeps the best score */
					snprintf(r[i].name, sizeof r->name, "%s", userName);
				}
			rewind(f);
			ok = ftruncate(fd, 0) == 0;
			for (int i = 0; i < n; i++) fprintf(f, "%s\t%u\t%u\t%s\n", r[i].board, r[i].id, r[i].score, r[i].name);
			if (!found) fprintf(f, "%s\t%u\t%u\t%s\n", boards[h - 1], userId, score, userName);
			ok = fflush(f) == 0 && ok;
			free(r);
		}
		if (f) fclose(f);
		else if (fd >= 0) close(fd);
	});
	return ok;
}

int GetLeaderboardList(uint64_t h, int aroundUser, int maxNum) {
	int ok = 0;
	LOCKED({
		FILE *f = h && h <= (uint64_t)nBoards ? fopen(boardFile, "a+") : NULL;
		if (f && flock(fileno(f), LOCK_SH) == 0) {
			int n, m = 0, start = 0, me = -1;
			rewind(f);
			Row *r = readRows(f, &n);
			for (int i = 0; i < n; i++) if (!strcmp(r[i].board, boards[h - 1])) { if (m != i) r[m] = r[i]; m++; }
			qsort(r, m, sizeof *r, byScore);
			for (int i = 0; i < m; i++) if (r[i].id == userId) me = i;
			int count = maxNum < 0 ? 0 : maxNum > 1024 ? 1024 : maxNum;
			if (aroundUser) {
				if (me < 0) count = 0;
				else { start = me - (count - 1) / 2; if (start + count > m) start = m - count; if (start < 0) start = 0; }
			}
			if (count > m - start) count = m - start;
			free(last);
			last = malloc(sizeof(Row) * (count + 1));
			for (int i = 0; i < count; i++) { last[i] = r[start + i]; lastRank[i] = start + i + 1; }
			nLast = count;
			free(r);
			ok = 1;
		}
		if (f) fclose(f);
	});
	return ok;
}

int GetNumberOfLeaderboardEntries(void) { return nLast; }
uint32_t GetLeaderRank(int i) { return i >= 0 && i < nLast ? lastRank[i] : 0; }
const char *GetLeaderName(int i) { return i >= 0 && i < nLast ? last[i].name : NULL; }
uint32_t GetLeaderScore(int i) { return i >= 0 && i < nLast ? last[i].score : 0; }
const void *GetLeaderAvatar(int i, uint32_t *size, uint32_t *w, uint32_t *h) { *size = *w = *h = 0; return NULL; }

/* ---- friends: the stand-in user has none ---- */
uint32_t RetrieveFriends(void) { return 0; }
void FreeFriends(void) {}
const int32_t *GetFriendsSteamIDs(uint32_t *num) { *num = 0; return NULL; }
const char *GetFriendName(int idx) { return NULL; }
const void *GetFriendAvatarIcon(int idx, uint32_t *size, uint32_t *w, uint32_t *h) { *size = *w = *h = 0; return NULL; }
